using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AStarTests
{
	// A 5 x 5 grid; 'x' cells are obstacles, rows are y from 0.
	static AStar.GetNeighbors Grid(params string[] rows) {
		return node => {
			List<AStarNode> list = new List<AStarNode>();
			int[,] steps = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };
			for(int i = 0; i < 4; i++) {
				int x = node.x + steps[i, 0], y = node.y + steps[i, 1];
				if(y >= 0 && y < rows.Length && x >= 0 && x < rows[y].Length && rows[y][x] != 'x') {
					list.Add(new AStarNode(x, y));
				}
			}
			return list;
		};
	}

	static bool Search(AStar aStar, int x1, int y1, out List<AStarNode> path) {
		bool found;
		while(!aStar.FindPath(0, 0, x1, y1, out path, out found)) {
		}
		return found;
	}

	[Fact]
	public void FindsAShortestPathAroundObstaclesFromStartToGoal() {
		AStar aStar = new AStar(Grid(".x...", ".x.x.", ".x.x.", ".x.x.", "...x."));
		List<AStarNode> path;
		Assert.True(Search(aStar, 4, 0, out path));
		Assert.Equal(13, path.Count);
		Assert.Equal(new AStarNode(0, 0), path[0]);
		Assert.Equal(new AStarNode(4, 0), path[path.Count - 1]);
		for(int i = 1; i < path.Count; i++) {
			Assert.Equal(1, path[i].DistanceTo(path[i - 1]));
		}
		// A cell first reached the long way round is given the shorter way found later.
		aStar = new AStar(Grid(".x...x..", "...x.x..", "........"));
		Assert.True(Search(aStar, 7, 0, out path));
		Assert.Equal(12, path.Count);
	}

	[Fact]
	public void AnUnreachableGoalEndsNotFoundOnceTheOpenSetRunsOut() {
		AStar aStar = new AStar(Grid("..x..", "..x..", "xxx.."));
		List<AStarNode> path;
		Assert.False(Search(aStar, 4, 0, out path));
		Assert.Null(path);
		Assert.Null(aStar.GetOpenSet());
	}

	[Fact]
	public void ASearchThatHasUsedUpItsTimeEndsNotFound() {
		// An open plane where the goal is walled in: only the time budget can end the search.
		AStar aStar = new AStar(node => new List<AStarNode> { new AStarNode(node.x + 1, node.y), new AStarNode(node.x, node.y + 1),
			new AStarNode(node.x - 1, node.y), new AStarNode(node.x, node.y - 1) }.FindAll(n => n.DistanceTo(new AStarNode(4, 2)) > 1));
		aStar.remainingTime = 0;
		List<AStarNode> path;
		bool found;
		Assert.True(aStar.FindPath(0, 0, 4, 2, out path, out found));
		Assert.False(found);
		Assert.Null(path);
	}
}
