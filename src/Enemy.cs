/*
 * Runs a grid-bound guard as a state machine. Each Update first samples whether the player is in
 * sight and which suspicious objects or shock waves are near, then calls the handler for the
 * current state. Patrol steps between adjacent Path cells. Search and GoBack request an A* path,
 * which Update advances by calling FindPath each frame until it reports completion, and then walk
 * its node list. State changes only in the Set*State methods; each returns at once if already in
 * that state, otherwise it resets speed, view-cone material, nodeList and the state start time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Enemy : MonoBehaviour {

    enum EnemyState { Move, Alert, Search, GoBack, DirectCheck };

    float periodShoot = 0.1f;
    int lifeMax = 1;

	Block[,] level;
    int width, height;

    EnemyState state;

    int life;

    int startX, startY;

    float speedMove = 1.0f;
    float speedAlert = 4.0f;
    float speed = 1.0f;

	Vector3 nextMove;
    /// <summary>
    /// The cell the enemy stood on when its current patrol step began. Patrol avoids turning back
    /// to it, and GoBack paths back to it.
    /// </summary>
    int lastX, lastY;

    public float fovDistance = 20.0f;
    GameObject fov;
    Renderer[] fovRenderers;
    Material fovMat;
    Material seenFovMat;
    Material searchFovMat;

    AStar aStar;
    /// <summary>
    /// Set by StartAStar and cleared in Update once FindPath reports completion; while it is set,
    /// further StartAStar calls are ignored.
    /// </summary>
    bool aStarComputing;
    DateTime aStarStart;

    /// <summary>
    /// A null nodeList means no path is ready, which Search and GoBack treat as a request for one.
    /// nodeIndex is the node last reached, so the next target is nodeIndex + 1.
    /// </summary>
    List<AStarNode> nodeList;
    int nodeIndex;

	int aStarGoalX, aStarGoalY;

    Vector3 lastPlayerPosition;
    bool playerVisible, lastPlayerVisible;
    float playerVisibilityTimer;

    List<GameObject> suspiciousThings = new List<GameObject>();
    /// <summary>
    /// Objects that DirectCheck finished examining; GetSuspiciousObjects leaves them out from then
    /// on.
    /// </summary>
    List<GameObject> suspiciousThingsChecked = new List<GameObject>();

    Transform targetTransform;
    Vector3 targetPosition;

    int searchAttempts;
    /// <summary>
    /// Number of finished search walks before giving up: 5 from SetSearchState, 2 after an alert.
    /// </summary>
    int searchAttemptsMax = 5;

    float stateStartTime;

    GameObject player;

    GameObject dynamicsParent;

    public GUISkin skin;

	void Start () {
        // The grid is indexed [y, x] with y taken from world z, so dimension 1 is the width and
        // dimension 0 the height.
        level = LevelManager.Get().level;
        width = level.GetLength(1);
        height = level.GetLength(0);

		lastX = Mathf.RoundToInt(transform.position.x);
		lastY = Mathf.RoundToInt(transform.position.z);

        startX = lastX;
        startY = lastY;

        speed = speedMove = UnityEngine.Random.Range(0.6f, 1.0f);

        life = lifeMax;

        fov = transform.Find("fieldOfViewRoot").gameObject;
        fovMat = (Material)Resources.Load("Materials/fov");
        seenFovMat = (Material)Resources.Load("Materials/seenFov");
        searchFovMat = (Material)Resources.Load("Materials/searchFov");
        fovRenderers = fov.GetComponentsInChildren<Renderer>();

        aStar = new AStar(GetNeighbors);

        player = GameObject.FindGameObjectWithTag("Player");

        dynamicsParent = LevelManager.Get().GetDynamicsParent();

        // state starts as Move, the enum default, so this call returns at its guard. Patrol begins
        // with the speed set above, and MoveToNextPath picks the first step.
        SetMoveState();
        MoveToNextPath();
	}

    public void Damage(int d) {
        Damage(d, Vector3.zero, 0.0f);
    }
    public void Damage(int d, Vector3 speed) {
        Damage(d, speed, -1.0f);
    }
    /// <summary>
    /// A mass of -1 means the stunned body uses its own InertObject mass; the two-argument overload
    /// passes that value.
    /// </summary>
    public void Damage(int d, Vector3 speed, float mass) {
        life -= d;
        Debug.Log("life " + life);

        // With life 1, a hit of 1 leaves 0 and 0 + 1 > 0, so the kill is counted. A later hit
        // gives -1, and -1 + 1 = 0, so it is not counted again.
        if(life <= 0 && life + d > 0) { // Death, on the hit that ends its life only.
            player.GetComponent<Player>().AddKill();

            Destroy(gameObject);

            // Destroy is deferred to the end of the frame, so transform still holds the position
            // and rotation used for the stunned body.
            GameObject stunnedEnemy = (GameObject)Instantiate(Resources.Load("Prefabs/Characters/stunnedEnemyRoot"), transform.position, transform.rotation);
            stunnedEnemy.transform.parent = dynamicsParent.transform;
            if(mass == -1.0f) {
                mass = stunnedEnemy.GetComponent<InertObject>().mass;
            }
            stunnedEnemy.GetComponent<InertObject>().SetImpact(speed, mass);
        }
    }

    /// <summary>
    /// Picks a random cell within ±radius of the reference on each axis. It redraws up to 20 times
    /// while the pick passes both range checks and is an Obstacle. A pick failing a range check is
    /// returned as is. If every draw was an obstacle, the rounded reference is returned; with
    /// radius 0 every draw is that cell.
    /// </summary>
    void GetValidRandomPointAround(float refX, float refY, float radius, out int x_, out int y_) {
        int iters = 20;
        int x = Mathf.RoundToInt(refX + UnityEngine.Random.Range(-radius, radius));
        int y = Mathf.RoundToInt(refY + UnityEngine.Random.Range(-radius, radius));
        while(Utils.IsInRange(x, 0, width) && Utils.IsInRange(y, 0, height) && level[y, x].type == Type.Obstacle && iters > 0) {
            x = Mathf.RoundToInt(refX + UnityEngine.Random.Range(-radius, radius));
            y = Mathf.RoundToInt(refY + UnityEngine.Random.Range(-radius, radius));
            iters--;
        }
        if(!Utils.IsInRange(x, 0, width) || !Utils.IsInRange(y, 0, height) || level[y, x].type != Type.Obstacle) {
            x_ = x;
            y_ = y;
        }
        else {
            x_ = Mathf.RoundToInt(refX);
            y_ = Mathf.RoundToInt(refY);
        }
    }
    
	/// <summary>
	/// Steps toward goal at speed and returns true on arrival. It snaps to goal when this frame's
	/// step would overshoot or the gap is under 0.005. Example: speed 1 and a 0.02 s frame give a
	/// 0.02 step, so a 0.015 gap closes at once.
	/// </summary>
	bool Move(Vector3 goal) {
		float remainingDist = (goal - transform.position).magnitude;
		
        Vector3 direction = (goal - transform.position).normalized;
		
		Vector3 move = direction * speed * Time.deltaTime;
		
		if(move.magnitude > remainingDist || remainingDist < 0.005f) { // Checkpoint reached.
			transform.position = goal;
			return true;
		}
		
		transform.position += direction * speed * Time.deltaTime;
		
		if(direction.sqrMagnitude != 0) {
			Quaternion wantedRotation = Quaternion.LookRotation(direction);
			transform.rotation = Quaternion.Slerp(transform.rotation, wantedRotation, Time.deltaTime * 5.0f);
		}
		return false;
	}

    void Shoot() {
        GameObject bullet = (GameObject)Instantiate(Resources.Load("Prefabs/bulletRoot"), transform.position + Vector3.up * 0.4f, Quaternion.identity);
        bullet.transform.parent = dynamicsParent.transform;
        Bullet b = bullet.GetComponent<Bullet>();
        // Left unnormalized because Bullet normalizes it in Start; origin lets the bullet ignore
        // this enemy's own collider.
        b.direction = player.transform.position - transform.position;
        b.origin = gameObject;
    }

    /// <summary>
    /// The cone follows the fov child, which Alert and DirectCheck turn apart from the body.
    /// |lrDot| &lt; √2/2 keeps targets within 45° of forward: at 30° lrDot is 0.5 and the target
    /// counts, at 60° it is about 0.87 and it does not.
    /// </summary>
    bool IsInFOV(Vector3 pos) { // Checks if the given position is seen by the enemy.
        Vector3 toTarget = pos - transform.position;
        Vector3 toTargetNormalized = toTarget.normalized;

		float lrDot = Vector3.Dot(toTargetNormalized, fov.transform.right); // Left-right.
        float fbDot = Vector3.Dot(toTargetNormalized, fov.transform.forward); // Front-back.
        
		if(fbDot > 0 && Mathf.Abs(lrDot) < Mathf.Sqrt(2) / 2 && toTarget.magnitude < fovDistance) { // Target in field of view?
            return true;
		}
        return false;
    }

    /// <summary>
    /// Casts from half a unit above the enemy toward the object plus offset, up to fovDistance,
    /// ignoring shock-wave layers. The object is visible only if it is the first collider hit, so
    /// anything in between blocks the view.
    /// </summary>
    bool IsVisible(GameObject o, Vector3 targetOffset) { // Checks if the given object is seen by the enemy.
        RaycastHit hit;
        Vector3 lineOfSight = o.transform.position + targetOffset - (transform.position + Vector3.up * 0.5f); // Calculate relative position.
        Debug.DrawLine(transform.position + Vector3.up * 0.5f, transform.position + Vector3.up * 0.5f + lineOfSight, Color.red);
        return (Physics.Raycast(transform.position + Vector3.up * 0.5f, lineOfSight, out hit, fovDistance, ~Utils.GetShockWaveMask()) && hit.collider.gameObject == o);
    }
    bool IsVisible(GameObject o) {
        return IsVisible(o, Vector3.zero);
    }

    bool IsPlayerVisible() {
        return IsInFOV(player.transform.position) && IsVisible(player, Vector3.up * 0.5f);
    }
    /// <summary>
    /// Rebuilt every frame from colliders within fovDistance. Objects tagged suspicious must be in
    /// the cone, in line of sight and not yet checked. Shock waves need neither sight nor cone,
    /// only the enemy lying within half the wave's x scale.
    /// </summary>
    List<GameObject> GetSuspiciousObjects() {
        List<GameObject> suspiciousObjects = new List<GameObject>();

        Collider[] colliders = Physics.OverlapSphere(transform.position + Vector3.up * 0.5f, fovDistance);
        foreach(Collider c in colliders) {
            if(Utils.HasTag(c.gameObject, "suspicious") && IsInFOV(c.transform.position) && IsVisible(c.collider.gameObject)) {
                if(!suspiciousThingsChecked.Contains(c.gameObject)) {
                    suspiciousObjects.Add(c.gameObject);
                }
            }
            else if(c.tag == "ShockWave") {
                Vector3 direction = (c.collider.transform.position - transform.position);
                float distance = direction.magnitude;
                if(distance < c.transform.localScale.x / 2.0f) {
                    suspiciousObjects.Add(c.gameObject);
                }
            }
        }

        return suspiciousObjects;
    }

    /// <summary>
    /// Only records the goal cell, resets nodeIndex and starts the timer; the search itself runs
    /// from Update, starting at the enemy's current cell.
    /// </summary>
    void StartAStar(float x, float y) {
		if(!aStarComputing) {
            aStarGoalX = Mathf.RoundToInt(x);
            aStarGoalY = Mathf.RoundToInt(y);

            Debug.Log(Time.time + "A* from " + transform.position.x + "x" + transform.position.z + " to " + aStarGoalX + "x" + aStarGoalY);

            nodeIndex = 0;

            aStarComputing = true;
            aStarStart = DateTime.Now;
        }
    }

    /// <summary>
    /// Neighbour generator for AStar. Each of the four adjacent cells is added when the node lies
    /// outside the range checked for that direction, which skips the level lookup, or when that
    /// cell is not an Obstacle.
    /// </summary>
    List<AStarNode> GetNeighbors(AStarNode node) {
        List<AStarNode> neighbours = new List<AStarNode> ();

        if(!Utils.IsInRange(node.x, 1, width) || (!Utils.IsInRange(node.y, 0, height) || level[node.y, node.x - 1].type != Type.Obstacle)) { // Left node.
            neighbours.Add(new AStarNode(node.x - 1, node.y));
        }
        if(!Utils.IsInRange(node.x, 0, width - 1) || (!Utils.IsInRange(node.y, 0, height) || level[node.y, node.x + 1].type != Type.Obstacle)) { // Right node.
            neighbours.Add(new AStarNode(node.x + 1, node.y));
        }
        if(!Utils.IsInRange(node.x, 0, width) || (!Utils.IsInRange(node.y, 1, height) || level[node.y - 1, node.x].type != Type.Obstacle)) { // Down node.
            neighbours.Add(new AStarNode(node.x, node.y - 1));
        }
        if(!Utils.IsInRange(node.x, 0, width) || (!Utils.IsInRange(node.y, 0, height - 1) || level[node.y + 1, node.x].type != Type.Obstacle)) { // Up node.
            neighbours.Add(new AStarNode(node.x, node.y + 1));
        }
        return neighbours;
    }

	/// <summary>
	/// Visibility and suspicious objects are sampled before the state handler runs, so the handler
	/// reacts to this frame. lastPlayerVisible is stored last so the next frame can detect a
	/// change.
	/// </summary>
	void Update () {
        playerVisible = IsPlayerVisible();
        if(playerVisible != lastPlayerVisible) {
            playerVisibilityTimer = 0.0f;
        }
        playerVisibilityTimer += Time.deltaTime;

        if(playerVisible) {
            lastPlayerPosition = player.transform.position;
        }

        suspiciousThings = GetSuspiciousObjects();

        switch(state) {
            case EnemyState.Move:
                Move();
            break;
            case EnemyState.Alert:
                Alert();
            break;
            case EnemyState.Search:
                Search();
            break;
            case EnemyState.GoBack:
                GoBack();
            break;
            case EnemyState.DirectCheck:
                DirectCheck();
            break;
        }

		if(aStarComputing) {
			bool found;
			// When FindPath completes with no path, nodeList becomes a single node at the current
			// cell. Since nodeIndex 0 equals Count - 1, Search and GoBack treat it as a finished
			// walk on their next call.
			if(aStar.FindPath(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z), aStarGoalX, aStarGoalY, out nodeList, out found)) {
				DateTime aStarEnd = DateTime.Now;
                if(nodeList != null) {
				    Debug.Log(Time.time + " AStar found in " + (aStarEnd - aStarStart));
                }
                else {
                    nodeList = new List<AStarNode>();
                    nodeList.Add(new AStarNode(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z)));
                    Debug.Log(Time.time + " AStar NOT found in " + (aStarEnd - aStarStart));
                }
                aStarComputing = false;
			}

            if(Global.showAStar) {
			    List<AStarNode> closedSet = aStar.GetClosedSet();
			    List<AStarNode> openSet = aStar.GetOpenSet();

			    if(closedSet != null) {
				    foreach(AStarNode node in closedSet) {
					    Debug.DrawLine(new Vector3(node.x, 0, node.y), new Vector3(node.x + 0.3f, 0, node.y), Color.red);
				    }
			    }
			    if(openSet != null) {
				    foreach(AStarNode node in openSet) {
					    Debug.DrawLine(new Vector3(node.x, 0, node.y), new Vector3(node.x + 0.3f, 0, node.y), Color.green);
				    }
			    }
            }
		}

        lastPlayerVisible = playerVisible;
	}

    /// <summary>
    /// nextMove defaults to the current position, so with no adjacent Path cell the enemy stays put
    /// and retries next frame. lastX and lastY change only when a step is chosen.
    /// </summary>
    void MoveToNextPath() {
        nextMove = transform.position;

        int x, y;
        if(LookForNextPath(out x, out y)) {
            lastX = Mathf.RoundToInt(transform.position.x);
            lastY = Mathf.RoundToInt(transform.position.z);

            nextMove = new Vector3(x, transform.position.y, y);
        }
    }

    /// <summary>
    /// Patrol handler. Seeing the player wins over suspicious objects. Otherwise the first object
    /// found is checked directly if it is in line of sight, or searched around its position if not.
    /// </summary>
    void Move() {
        if(Move(nextMove)) {
            MoveToNextPath();
        }

        if(playerVisible) { // Player seen.
            SetAlertState();
        }
        else if(suspiciousThings.Count > 0) {
            if(IsVisible(suspiciousThings[0])) { // Direct check if the suspicious object is visible.
                SetDirectCheckState(suspiciousThings[0].transform);
            }
            else {
                SetSearchState(suspiciousThings[0].transform.position);
            }
        }
    }
    void Alert() {
        float random = UnityEngine.Random.Range(0.0f, 1.0f);
        // The per-frame chance Time.deltaTime / periodShoot gives about 10 shots a second while
        // the player is visible and alive; at 0.02 s frames each frame has a 0.2 chance.
        if(playerVisible && random < Time.deltaTime / periodShoot && player.GetComponent<Player>().GetLife() > 0) {
            Shoot();
        }

        Quaternion wantedRotation = Quaternion.LookRotation(lastPlayerPosition - transform.position);
        fov.transform.rotation = wantedRotation;

        // Holds position when the player is visible within 3 units. Otherwise it chases the last
        // known position and starts a search there once it arrives without sight.
        if(playerVisible && (lastPlayerPosition - transform.position).magnitude < 3.0f) {
            //nothing
        }
        else if(Move(lastPlayerPosition) && !playerVisible) {
            fov.transform.localRotation = Quaternion.identity;

            SetSearchState(lastPlayerPosition);
            searchAttemptsMax = 2; // SetSearchState sets 5; after an alert the search is shorter.
        }
    }
    void Search() {
        if(nodeList == null) {
            // The radius factor is 0.5 plus elapsed/10 capped at 0.5, lerped over 0..5. After 2 s
            // the factor is 0.7 and the radius 3.5; from 5 s on the radius is 5. The first attempt
            // uses radius 0, the target cell itself.
            float radiusFactor = (Time.time - stateStartTime) / 10.0f;
            radiusFactor = Mathf.Clamp(radiusFactor, 0.0f, 0.5f) + 0.5f;

            int x, y;
		    GetValidRandomPointAround(targetPosition.x, targetPosition.z, (searchAttempts == 0) ? 0.0f : Mathf.Lerp(0.0f, 5.0f, radiusFactor), out x, out y);

			StartAStar(x, y);
        }
        else {
            for(int i = 0; i < nodeList.Count - 1; i++) {
                Debug.DrawLine(new Vector3(nodeList[i].x, 0.7f, nodeList[i].y), new Vector3(nodeList[i + 1].x, 0.7f, nodeList[i + 1].y), Color.red, 3.0f);
            }
                                    
            if(nodeIndex < nodeList.Count - 1) {
                Vector3 point = new Vector3(nodeList[nodeIndex + 1].x, transform.position.y, nodeList[nodeIndex + 1].y);
                if(Move(point)) {
                    nodeIndex++;
                }
            }
            else {
                nodeList = null;
                searchAttempts++;
                // This is an equality test, so a searchAttemptsMax of 2 ends the search after two
                // finished walks.
                if(searchAttempts == searchAttemptsMax) {
                    SetGoBackState();
                }
            }
        }

        // These checks wait for a path; while nodeList is null the enemy does not react here.
        if(nodeList != null && playerVisible) { // Player seen.
            SetAlertState();
        }

        if(nodeList != null && suspiciousThings.Count > 0 && IsVisible(suspiciousThings[0])) {
            SetDirectCheckState(suspiciousThings[0].transform);
        }
    }
    void GoBack() {
        // Walks back to lastX, lastY, the cell left when patrol was interrupted. Once back, the
        // Move handler resumes toward nextMove, which still holds the adjacent cell chosen before.
        if(nodeList == null) {
			StartAStar(lastX, lastY);
        }
        else {
            for(int i = 0; i < nodeList.Count - 1; i++) {
                Debug.DrawLine(new Vector3(nodeList[i].x, 0.7f, nodeList[i].y), new Vector3(nodeList[i + 1].x, 0.7f, nodeList[i + 1].y), Color.red, 3.0f);
            }
                                    
            if(nodeIndex < nodeList.Count - 1) {
                Vector3 point = new Vector3(nodeList[nodeIndex + 1].x, transform.position.y, nodeList[nodeIndex + 1].y);
                if(Move(point)) { // Node reached.
                    nodeIndex++;
                }
            }
            else {
                nodeList = null;
                SetMoveState();
            }
        }

        if(nodeList != null && playerVisible) { // Player seen.
            SetAlertState();
        }

        if(nodeList != null && suspiciousThings.Count > 0) {
            if(IsVisible(suspiciousThings[0])) { // Direct check if the suspicious object is visible.
                SetDirectCheckState(suspiciousThings[0].transform);
            }
            else {
                SetSearchState(suspiciousThings[0].transform.position);
            }
        }
    }
    void DirectCheck() {
        if(targetTransform != null) {
            // While the target stays in sight and in the cone, its position is tracked. On losing
            // it the enemy switches to Search around the last seen position, though the rest of
            // this method still runs this frame.
            if(IsVisible(targetTransform.gameObject) && IsInFOV(targetTransform.position)) {
                targetPosition = targetTransform.position;
            }
            else {
                SetSearchState(targetPosition);
            }
        }

        Quaternion wantedRotation = Quaternion.LookRotation(targetPosition - transform.position);
        fov.transform.rotation = wantedRotation;

        // Within one unit the object counts as examined and drops out of later suspicious lists. A
        // destroyed target leaves targetTransform null, so only its last position is used.
        if((targetPosition - transform.position).magnitude < 1.0f) {
			if(targetTransform != null) {
				suspiciousThingsChecked.Add(targetTransform.gameObject);
			}
            else {
                Debug.Log("TARGET NULL!!");
            }

            fov.transform.localRotation = Quaternion.identity;

            SetSearchState(targetPosition);
        }
        else {
            Move(targetPosition);
        }

        if(playerVisible) { // Player seen.
            SetAlertState();
        }
    }

    void SetMoveState() {
        if(state == EnemyState.Move) {
            return;
        }

        Debug.Log(Time.time + " - Move");

        state = EnemyState.Move;
        speed = speedMove;

        fov.GetComponent<Fov>().SetMaterial(fovMat);

        nodeList = null;
        
        stateStartTime = Time.time;
    }
    void SetAlertState() {
        if(state == EnemyState.Alert) {
            return;
        }
        // The alarm is counted only on entering Alert, because the guard above returns while
        // already alerted.
        player.GetComponent<Player>().AddAlarm();

        Debug.Log(Time.time + " - Alert");

        state = EnemyState.Alert;
        speed = speedAlert;

        fov.GetComponent<Fov>().SetMaterial(seenFovMat);

        searchAttempts = 0;
        searchAttemptsMax = 2;

        nodeList = null;
        
        stateStartTime = Time.time;

        // Integer Random.Range excludes the upper bound, so 0, 1 and 2 pick one of three lines.
        int random = UnityEngine.Random.Range(0, 3);
        string chosenSpeech = "Hey!";
        if(random == 1) {
            chosenSpeech = "Hey! You!";
        }
        else if(random == 2) {
            chosenSpeech = "Freeze!";   
        }
        GetComponent<Speaker>().ReplaceSentence(chosenSpeech, Color.red);
    }
    void SetGoBackState() {
        if(state == EnemyState.GoBack) {
            return;
        }

        Debug.Log(Time.time + " - Go Back");

        state = EnemyState.GoBack;
        speed = speedMove;

        fov.GetComponent<Fov>().SetMaterial(fovMat);

        nodeList = null;
        
        stateStartTime = Time.time;

        GetComponent<Speaker>().ReplaceSentence("Nothing here...");
    }
    void SetSearchState(Vector3 target) {
        if(state == EnemyState.Search) {
            return;
        }

        // A warning is counted only when escalating from a calm state; switching from Alert or
        // DirectCheck adds none.
        if(state == EnemyState.GoBack || state == EnemyState.Move) {
            player.GetComponent<Player>().AddWarning();
        }

        Debug.Log(Time.time + " - Search");

        state = EnemyState.Search;
        speed = speedAlert;

        fov.GetComponent<Fov>().SetMaterial(searchFovMat);

        searchAttempts = 0;
        searchAttemptsMax = 5;

        nodeList = null;

        stateStartTime = Time.time;

        targetPosition = target;

        GetComponent<Speaker>().ReplaceSentence("What...?", Color.yellow);
    }
    void SetDirectCheckState(Transform t) {
        if(state == EnemyState.DirectCheck) {
            return;
        }

        if(state == EnemyState.GoBack || state == EnemyState.Move) {
            player.GetComponent<Player>().AddWarning();
        }

        Debug.Log(Time.time + " - DirectCheck");

        state = EnemyState.DirectCheck;
        speed = speedAlert;

        fov.GetComponent<Fov>().SetMaterial(searchFovMat);

        nodeList = null;

        stateStartTime = Time.time;

        targetTransform = t;
        targetPosition = t.position;

        int random = UnityEngine.Random.Range(0, 3);
        string chosenSpeech = "What's that?";
        if(random == 1) {
            chosenSpeech = "What is it?";
        }
        else if(random == 2) {
            chosenSpeech = "What the...";
        }
        GetComponent<Speaker>().ReplaceSentence(chosenSpeech, Color.yellow);
    }
    
    /// <summary>
    /// Looks only at the four adjacent cells of type Path, each bounds-checked against the grid.
    /// </summary>
    bool LookForNextPath(out int x, out int y) {
		int currentLevelX = Mathf.RoundToInt(transform.position.x);
		int currentLevelY = Mathf.RoundToInt(transform.position.z);

		x = currentLevelX;
		y = currentLevelY;
		
		List<int[]> nodes = new List<int[]>();

		if(x > 0) {
			if(level[y, x - 1].type == Type.Path) {
				nodes.Add(new int[] {x - 1, y});
			}
		}
		if(x < level.GetLength(1) - 1) {
			if(level[y, x + 1].type == Type.Path) {
				nodes.Add(new int[] {x + 1, y});
			}
		}
		if(y > 0) {
			if(level[y - 1, x].type == Type.Path) {
				nodes.Add(new int[] {x, y - 1});
			}
		}
		if(y < level.GetLength(0) - 1) {
			if(level[y + 1, x].type == Type.Path) {
				nodes.Add(new int[] {x, y + 1});
			}
		}
		
		if(nodes.Count == 0) { // Nothing found.
			return false;
		}
		else if(nodes.Count == 1) {
			x = nodes[0][0];
			y = nodes[0][1];
			return true;
		}
		
		// A single option is taken even if it is the previous cell, so dead ends turn back. With
		// two or more distinct options, at most one equals lastX, lastY, so at least one remains
		// for the random pick.
		nodes.RemoveAll(delegate(int[] coords) {
			return (coords[0] == lastX && coords[1] == lastY);
		});  // Don't want to go back.
		
		int chosen = UnityEngine.Random.Range(0, nodes.Count);
		
		x = nodes[chosen][0];
		y = nodes[chosen][1];
		
		return true;
    }

    void OnGUI() {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;

        GUI.skin = this.skin; // Need to set GUI skin again in OnGUI().

        GUI.skin.label.fontSize = (int)(0.03125f * screenHeight * Global.fontScale);

        if(Global.showEnemyState) {
            string text = string.Empty;
            if(state == EnemyState.Alert) {
                text = "!";
            }
            if(state == EnemyState.DirectCheck) {
                text = "->X";
            }
            if(state == EnemyState.GoBack) {
                text = "h";
            }
            if(state == EnemyState.Move) {
                text = ":)";
            }
            if(state == EnemyState.Search) {
                text = "?";
            }
            Vector3 screenPos = Camera.main.WorldToViewportPoint(transform.position);
            // Viewport y runs up from the bottom while GUI y runs down, hence 1 - y, with the
            // label raised by 3% of the screen height.
            Utils.OutlinedLabel(new Rect(screenPos.x * screenWidth, (1.0f - screenPos.y - 0.03f) * screenHeight, screenWidth, screenHeight), text);
        }
    }
}
