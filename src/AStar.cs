/*
 * Runs an A* grid search in time-sliced chunks. FindPath is called repeatedly, and each call
 * expands nodes for at most delayChunk seconds while openSet, closedSet and cameFrom persist
 * between calls. AStarNode equality and hashing use only the coordinates, so the fresh nodes
 * returned by the GetNeighbors callback match nodes already stored. A null openSet means no search
 * is in progress, and GetPath rebuilds the route by walking cameFrom back from the end.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AStarNode : IComparable<AStarNode>, IEquatable<AStarNode> {

	public int x, y, f, g, h;

	public AStarNode(int _x, int _y){
		x = _x;
		y = _y;
		f = g = h = 0;
	}

	public void SetDistanceAndUpdate(AStarNode node){
		h = DistanceTo(node);
		Update();
	}

	public int DistanceTo(AStarNode node){
		// Manhattan distance: from (1,2) to (4,0) gives 3 + 2 = 5.
		return Mathf.Abs(x - node.x) + Mathf.Abs(y - node.y);
	}

	public void Update(){
		f = g + h;
	}

	public override string ToString(){
		return "[ "+x+" "+y+" ] f "+f+" g "+g+" h "+h;
	}

	public bool Equals(AStarNode n)
	{
		return x == n.x && y == n.y;
	}

	public override int GetHashCode()
	{
		// Hashes the coordinate text, so nodes that are Equal also hash equal, as Dictionary keys
		// require.
		return (string.Empty+x+" "+y).GetHashCode();
	}

	public int CompareTo(AStarNode other)
	{
		// Orders by f alone, so Sort leaves the lowest-f node at index 0 for the next expansion.
		return f.CompareTo(other.f);
	}
}

public class AStar{

	public delegate List<AStarNode> GetNeighbors(AStarNode node);

	private AStar.GetNeighbors getNeighbors;

	private List<AStarNode> closedSet;
	private List<AStarNode> openSet;

	private Dictionary<AStarNode, AStarNode> cameFrom;
	private AStarNode start, end;
	private float delayChunk = 0.015f;

	/// <summary>
	/// Shared seconds budget for the whole search; each call subtracts its elapsed time.
	/// </summary>
	public double remainingTime = 2.0;

	// Use this for initialization
	public AStar(AStar.GetNeighbors _getNeighbors) {
		
		this.getNeighbors = _getNeighbors;
	}

	public void Clear()
	{
		this.openSet = null;
	}

	public List<AStarNode> GetClosedSet()
	{
		return closedSet;
	}

	public List<AStarNode> GetOpenSet()
	{
		return openSet;
	}

	public bool FindPath(int x0, int y0, int x1, int y1, out List<AStarNode> list, out bool found)
	{		
		// A new search starts only when no open set remains, so coordinates passed while a search
		// is still running are ignored.
		if(openSet == null){
			closedSet = new List<AStarNode>();
			openSet = new List<AStarNode>();
			cameFrom = new Dictionary<AStarNode, AStarNode>();
			
			start = new AStarNode(x0, y0);
			end = new AStarNode(x1, y1);
			
			start.h = start.DistanceTo(end);
			start.Update();
			openSet.Add(start);
		}

		DateTime t0 = DateTime.Now;

        while(openSet.Count > 0 && (DateTime.Now - t0).TotalSeconds < delayChunk){
			AStarNode current = openSet[0];

			if(current.Equals(end)){ // if w y h coincide, encontrado menor camino
                // GetPath

				list = GetPath(cameFrom, end);
                openSet = null;
				found = true;
				return true;
			}

			openSet.RemoveAt(0);
			closedSet.Add(current);
			closedSet.Sort();
			
			// select neigbours checked in f
			List<AStarNode> neighbors = getNeighbors(current);
			foreach(AStarNode neighbor in neighbors){
				
				if(closedSet.Contains(neighbor))
					continue;
				int tentativeG = current.g + current.DistanceTo(neighbor);
				
                //Asumo que la primera vez h || f son 0
				bool choosen = false;

				// A first-seen neighbor gets its h here; its g and f are filled in the choosen
				// block below.
				if(!openSet.Contains(neighbor)){
					openSet.Add(neighbor);
					neighbor.h = neighbor.DistanceTo(end);
					choosen = true;
				}
				else if(tentativeG < openSet[openSet.IndexOf(neighbor)].g){
					choosen = true;
				}

				if(choosen){
					// neighbor has not h specified
					AStarNode n = openSet.Find(delegate(AStarNode item) {return item.Equals(neighbor); });
					n.g = tentativeG;
					n.Update();
					openSet.Sort();
					cameFrom[neighbor] = current;
				}
			}
		}

		remainingTime -= (DateTime.Now - t0).TotalSeconds;
		if(openSet.Count == 0 || remainingTime < 0){
            list = null;
			found = false;
			openSet = null;
			// Returns true because the search has ended, with no route found either because nodes
			// ran out or because remainingTime is spent.
			return true;
			// No path found
		}

		list = null;
		found = false;
		// Returns false while the search is still running; the caller must call FindPath again on
		// a later frame.
		return false;
		
	}

	public List<AStarNode> GetPath(Dictionary<AStarNode, AStarNode> cameFrom, AStarNode current){

		List<AStarNode> path;
		if(cameFrom.ContainsKey(current)){
			path = GetPath(cameFrom, cameFrom[current]);
			path.Add(current);
			return path;
		}
		path = new List<AStarNode>();
		path.Add(current);
		return path;
	}

}
