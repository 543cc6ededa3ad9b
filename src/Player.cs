/*
 * Drives the player character: FixedUpdate moves it through a CharacterController, Update turns
 * mouse buttons into context actions, and OnGUI draws the HUD and menus. Each button maps to a
 * Command through GetMainAction, GetSecondaryAction or GetTertiaryAction, which read isHolding and
 * the actionObject that CheckAroundObjects refreshes every physics step; Action then runs the
 * matching method. A slash or a hold starts on a click and advances in FixedUpdate until it ends.
 * Goal, kill, alarm and warning counters, life and play time feed ComputeScore, which TestEndGame
 * saves as a per-level high score. While any menu is shown, Menu sets Time.timeScale to 0 and
 * gameplay input is skipped.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	public GUISkin skin;
	public Texture2D mouseLeft;
	public Texture2D mouseRight;
	public Texture2D mouseMiddle;
	public Texture2D space;
	public Texture2D blackCircle;
	public Texture2D lightCircle;
	public Texture2D kunaiIcon;
	public Texture2D bombIcon;
	public Texture2D mineIcon;
	public Texture2D swordIcon;
	public Texture2D grabIcon;
	public Texture2D dropIcon;
	public Texture2D throwIcon;
	public Texture2D nullIcon;
	public Texture2D lifeGuardIcon;
	public Texture2D lifeBladeIcon;
	public Texture2D lifeBladeTipIcon;
	public Texture2D lifeBladeIconA50;
	public Texture2D lifeBladeTipIconA50;

	/// <summary>
	/// One flag for every overlay (pause, weapon pie, game over, level end); Menu picks which one
	/// to draw from life, levelFinished and showWeaponMenu, in that order.
	/// </summary>
	bool showMenu = false;
	bool showWeaponMenu = false;
	bool levelFinished = false;
	/// <summary>
	/// Cursor position when the weapon pie opened, in GUI coordinates, used as the pie's centre.
	/// </summary>
	int menuX = 0;
	int menuY = 0;

	float speed = 7;
	int life = 0;
	int lifeMax = 10;
	/// <summary>
	/// Stays 0 while alive and is set only on the first lethal hit, so later hits don't restart the
	/// countdown.
	/// </summary>
	float timeDeath = 0; // force to death screen 2s later

	enum Command
	{
		None,
		Slash,
		Shoot,
		Grab,
		Drop,
		Throw
	};

	public enum Weapon
	{
		Kunai,
		Bomb,
		Mine,
		/// <summary>
		/// Not a weapon but the weapon count, used to size ammo.
		/// </summary>
		NbWeapons
	};
	Weapon rangeWeapon = Weapon.Kunai;
	/// <summary>
	/// Indexed by (int)Weapon and zero at start, so no ranged weapon works until AddAmmo is called.
	/// </summary>
	int[] ammo = new int[(int)Weapon.NbWeapons];

	bool isSlashing = false;
	float slashStart;
	/// <summary>
	/// Seconds per swing; SlashUpdate divides elapsed time by it to get progress from 0 to 1.
	/// </summary>
	float slashDuration = 0.25f;
	Vector3 slashDirection;
	Transform slash;

	Transform leftH;
	Transform rightH;

	LevelManager levelManager;
	GameObject dynamicsParent;
	CharacterController controller;

	int nbGoals = 0;
	int nbKills = 0;
	int nbAlarms = 0;
	int nbWarnings = 0;

	float lastStepTime;

	/// <summary>
	/// SlashUpdate, InitSlash and MoveUpdate rely on the children slashRoot, leftHand and rightHand
	/// found here.
	/// </summary>
	void Start ()
	{
		controller = GetComponent<CharacterController>();
		life = lifeMax;

		slash = transform.Find("slashRoot");
		InitSlash();

		levelManager = LevelManager.Get();
		dynamicsParent = levelManager.GetDynamicsParent();

		leftH = transform.Find("leftHand");
		rightH = transform.Find("rightHand");
	}

	// d damages (life points)
	public void Damage(int d)
	{
		// Damage with no knockback: zero velocity and zero mass go to the full overload.
		Damage(d, Vector3.zero, 0);
	}
	
	/// <summary>
	/// Passes the impact to this object's InertObject, then lowers life and clamps it at 0; for
	/// example life 2 and d 5 gives life 0 and starts the death timer.
	/// </summary>
	public void Damage(int d, Vector3 speed, float mass)
	{
		GetComponent<InertObject>().SetImpact(speed, mass);
		life -= d;
		if (life <= 0) {
			life = 0;
			if (timeDeath == 0) {
				timeDeath = Time.time;
			}
		}
	}

	/// <summary>
	/// Clamps at lifeMax: life 9 healed by 3 gives 10.
	/// </summary>
	public void Heal(int h)
	{
		life += h;
		if (life > lifeMax) {
			life = lifeMax;
		}
	}

	public int GetLife()
	{
		return life;
	}

	public int GetLifeMax()
	{
		return lifeMax;
	}

	public void AddAmmo(Weapon w, int a)
	{
		ammo[(int)w] += a;
	}

	public void AddKill()
	{
		nbKills ++;
	}

	public void AddGoalReached()
	{
		nbGoals ++;
	}

	public void AddAlarm()
	{
		nbAlarms ++;
	}

	public void AddWarning()
	{
		nbWarnings ++;
	}
	
	/// <summary>
	/// Nearest InertObject within reach, recomputed every physics step; null when none is near.
	/// </summary>
	GameObject actionObject = null;
	
	void CheckAroundObjects()
	{
		// Sphere of radius 1 centred half a unit above the player's position.
		Collider[] c = Physics.OverlapSphere(transform.position + Vector3.up * 0.5f, 1);
		
		actionObject = null;
		foreach (Collider ci in c)
		{
			// The player carries an InertObject too (Damage uses it), so the Player tag keeps it
			// from picking itself.
			if (ci.GetComponent<InertObject>() != null && ci.tag != "Player")
			{
				if (actionObject == null)
				{
					actionObject = ci.gameObject;
				}
				else
				{
					// Distances are measured from the player's position, not from the sphere
					// centre.
					Vector3 v = ci.transform.position - transform.position;
					if (v.magnitude < (actionObject.transform.position - transform.position).magnitude)
					{
						actionObject = ci.gameObject;
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses only the selected weapon, and only if it has ammo; each use takes one unit. The kunai
	/// spawns at chest height and flies toward the cursor, while bombs and mines are left at the
	/// player's feet.
	/// </summary>
	void Shoot ()
	{
		if (rangeWeapon == Weapon.Kunai && ammo[(int)rangeWeapon] > 0) {
			Ray camRay = Camera.main.ScreenPointToRay (Input.mousePosition);
			GameObject arrow = (GameObject)Instantiate (Resources.Load ("Prefabs/arrowRoot"), transform.position + Vector3.up * 0.45f, Quaternion.identity);
			arrow.transform.parent = dynamicsParent.transform;
			Bullet bullet = arrow.GetComponent<Bullet> ();
			// The ray origin's x and z minus the player's, with y zeroed so the kunai flies level.
			bullet.direction = new Vector3 (camRay.origin.x - transform.position.x, 0, camRay.origin.z - transform.position.z);
			bullet.origin = gameObject;
			--ammo [(int)rangeWeapon];
		}
		if (rangeWeapon == Weapon.Bomb && ammo[(int)rangeWeapon] > 0) {
			GameObject bomb = (GameObject)Instantiate (Resources.Load ("Prefabs/Items/bombRoot"), transform.position, Quaternion.identity);
			bomb.transform.parent = dynamicsParent.transform;
			--ammo [(int)rangeWeapon];
		}
		if (rangeWeapon == Weapon.Mine && ammo[(int)rangeWeapon] > 0) {
			GameObject mine = (GameObject)Instantiate (Resources.Load ("Prefabs/Items/mineRoot"), transform.position, Quaternion.identity);
			mine.transform.parent = dynamicsParent.transform;
			--ammo [(int)rangeWeapon];
		}
	}
	
	void Slash ()
	{
		// Clicks during a swing are ignored, so a slash can't restart midway.
		if (!isSlashing)
		{
			Ray camRay = Camera.main.ScreenPointToRay (Input.mousePosition);
			isSlashing = true;
			slashStart = Time.time;
			// An initial value only: SlashUpdate recomputes the direction from the cursor on every
			// step.
			slashDirection = new Vector3(camRay.origin.x, transform.position.y, camRay.origin.z) - transform.position;
			slashDirection.Normalize();
			GameObject slashSound = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/Sounds/slashSoundRoot"), transform.position, Quaternion.identity);

			slashSound.transform.parent = LevelManager.Get().GetDynamicsParent().transform;
		}
	}
	
	/// <summary>
	/// Puts the blade 0.2 units to the side at its current height with its trail width, both for
	/// setup and after each swing.
	/// </summary>
	void InitSlash()
	{
		slash.transform.localPosition = new Vector3(0.2f, slash.transform.localPosition.y, 0);
		
		TrailRenderer slashTrail = slash.GetComponent<TrailRenderer>();
		slashTrail.startWidth = 0.5f;
	}
	
	/// <summary>
	/// Progress t runs from 0 to 1 over slashDuration while the blade faces the cursor. The forward
	/// term sin(tπ) and side term sin(2tπ) make it sweep an arc: at t 0.25 it is 0.71 forward and 1
	/// right, at 0.5 it is 1 forward, at 0.75 it is 0.71 forward and 1 left.
	/// </summary>
	void SlashUpdate()
	{
		float t = (Time.time - slashStart) / slashDuration;
		Ray camRay = Camera.main.ScreenPointToRay (Input.mousePosition);
		
		slashDirection = new Vector3(camRay.origin.x, transform.position.y, camRay.origin.z) - transform.position;
		slash.transform.rotation = Quaternion.LookRotation(slashDirection);

		float arc = 1.0f;
		slash.transform.position = transform.position 
			+ slash.transform.forward * arc * Mathf.Sin(t * Mathf.PI) 
				+ slash.transform.right * arc * Mathf.Sin(t * 2 * Mathf.PI) 
					+ Vector3.up * slash.transform.localPosition.y;

		// damages
		Vector3 slashOffset = slash.transform.position - transform.position;
		// Candidates come from a 1.25 radius sphere around chest height.
		Collider[] c = Physics.OverlapSphere(transform.position + Vector3.up * 0.5f, 1.25f);
		foreach (Collider ci in c)
		{
			Vector3 ciOffset = ci.transform.position - transform.position;
			// A collider counts when it is no farther than the blade plus 0.5 and lies within 60
			// degrees of the blade direction (dot above 0.5).
			if (ciOffset.magnitude < slashOffset.magnitude + 0.5f 
			    && Vector3.Dot(slashOffset.normalized, ciOffset.normalized) > 0.5)
			{
				RaycastHit hit;
				// Line of sight ignores ground and shockwave layers. A target is hit when nothing
				// is in the way or when the first thing hit is the target itself.
				LayerMask hittable = ~(Utils.GetGroundObjectMask() | Utils.GetShockWaveMask());
				if (!Physics.Raycast(transform.position + Vector3.up * 0.5f, ciOffset, out hit, slashOffset.magnitude + 0.5f, hittable) 
				    || hit.collider.gameObject == ci.gameObject)
				{
					// No list of targets already hit is kept, so an enemy that stays in the arc
					// takes 1 damage on each physics step of the swing.
					if (ci.tag == "Enemy") 
					{
						ci.GetComponent<Enemy>().Damage(1);
					}
					if (ci.tag == "Bomb") 
					{
						ci.GetComponent<Bomb>().Boom();
					}
				}
			}
		}

		// Once t passes 1 the swing ends and the blade goes back to its rest offset.
		if (t > 1)
		{
			isSlashing = false;
			InitSlash();
		}
	}

	/// <summary>
	/// Swings the hands in opposite phase, 0.3 units forward and back with a 0.3 s period, while
	/// moving. With t 0 both sines are about 0, so idle hands rest at z 0.
	/// </summary>
	void MoveUpdate(bool run)
	{
		float t;
		if (run) {
			t = Time.time;
		} else {
			t = 0;
		}
		
		float length = 0.3f;
		float period = 0.3f;
		Vector3 leftHPos = new Vector3(-0.1f, leftH.localPosition.y, length * Mathf.Sin(t/period * 2 * Mathf.PI));
		Vector3 rightHPos = new Vector3(0.1f, rightH.localPosition.y, length * Mathf.Sin(t/period * 2 * Mathf.PI + Mathf.PI));
	
		leftH.localPosition = leftHPos;
		rightH.localPosition = rightHPos;
	}

	GameObject heldObject = null;
	bool isHolding = false;

	/// <summary>
	/// Called only through GetTertiaryAction, which returns Grab only when actionObject is
	/// non-null.
	/// </summary>
	void Grab ()
	{
		isHolding = true;
		heldObject = actionObject;
		Utils.AddTag(heldObject, "suspicious");
	}

	void Drop ()
	{
		isHolding = false;
		heldObject = null;
	}

	/// <summary>
	/// Sends the held object toward the cursor at 10 units/s with mass 80, then lets go.
	/// </summary>
	void Throw ()
	{
		Ray camRay = Camera.main.ScreenPointToRay (Input.mousePosition);
		Vector3 direction = new Vector3 (camRay.origin.x - transform.position.x, 0, camRay.origin.z - transform.position.z);
		InertObject inert = heldObject.GetComponent<InertObject>();
		if (inert) 
		{
			inert.SetImpact(direction.normalized * 10, 80);
		}

		isHolding = false;
		heldObject = null;
	}

	/// <summary>
	/// Pulls the held object toward the player at walking speed until it is within 0.5 units. If
	/// the object is gone (Unity null), holding ends.
	/// </summary>
	void HoldUpdate()
	{
		if (heldObject != null)
		{
			Vector3 offset = transform.position - heldObject.transform.position;
			if (offset.magnitude > 0.5f)
			{
				heldObject.transform.position += offset.normalized * speed * Time.deltaTime;
			}
		}
		else 
		{
			isHolding = false;
		}
	}

	/// <summary>
	/// Fire1 slashes, or drops while holding.
	/// </summary>
	Command GetMainAction()
	{
		if (!isHolding)
		{
			return Command.Slash;
		}
		return Command.Drop;
	}

	/// <summary>
	/// Fire2 uses the ranged weapon, or throws while holding.
	/// </summary>
	Command GetSecondaryAction()
	{
		if (!isHolding)
		{
			return Command.Shoot;
		}
		return Command.Throw;
	}

	/// <summary>
	/// Fire3 drops while holding, otherwise grabs the nearby object if there is one.
	/// </summary>
	Command GetTertiaryAction()
	{
		if (isHolding)
		{
			return Command.Drop;
		}
		if (actionObject == null)
		{
			return Command.None;
		}
		if (actionObject.GetComponent<InertObject>() != null)
		{
			return Command.Grab;
		}
		return Command.None;
	}

	/// <summary>
	/// None matches no branch and does nothing.
	/// </summary>
	void Action(Command c)
	{
		if (c == Command.Slash)
		{
			Slash();
		}
		if (c == Command.Grab)
		{
			Grab();
		}
		if (c == Command.Drop)
		{
			Drop();
		}
		if (c == Command.Shoot)
		{
			Shoot();
		}
		if (c == Command.Throw)
		{
			Throw();
		}
	}

	/// <summary>
	/// Shoot is named after the selected weapon; the last strings cover values that match no
	/// branch.
	/// </summary>
	string GetActionName(Command c)
	{
		if (c == Command.None)
		{
			return string.Empty;
		}
		if (c == Command.Slash)
		{
			return "Slash";
		}
		if (c == Command.Grab)
		{
			return "Grab";
		}
		if (c == Command.Drop)
		{
			return "Drop";
		}
		if (c == Command.Throw)
		{
			return "Throw";
		}
		if (c == Command.Shoot)
		{
			if (rangeWeapon == Weapon.Kunai)
			{
				return "Shoot kunai";
			}
			if (rangeWeapon == Weapon.Bomb)
			{
				return "Drop bomb";
			}
			if (rangeWeapon == Weapon.Mine)
			{
				return "Drop mine";
			}
			return "Range weapon to be name";
		}
		return "Action to be named";
	}

	/// <summary>
	/// A Shoot slot with no ammo shows nullIcon, like None.
	/// </summary>
	Texture2D GetActionIcon(Command c)
	{
		if (c == Command.None)
		{
			return nullIcon;
		}
		if (c == Command.Slash)
		{
			return swordIcon;
		}
		if (c == Command.Grab)
		{
			return grabIcon;
		}
		if (c == Command.Drop)
		{
			return dropIcon;
		}
		if (c == Command.Throw)
		{
			return throwIcon;
		}
		if (c == Command.Shoot)
		{
			if (rangeWeapon == Weapon.Kunai && ammo[(int)rangeWeapon] > 0)
			{
				return kunaiIcon;
			}
			if (rangeWeapon == Weapon.Bomb && ammo[(int)rangeWeapon] > 0)
			{
				return bombIcon;
			}
			if (rangeWeapon == Weapon.Mine && ammo[(int)rangeWeapon] > 0)
			{
				return mineIcon;
			}
			return nullIcon;
		}
		return nullIcon;
	}

	void Update () 
	{
		// Debug screenshot, named from local time as year, two-digit month, day, an underscore,
		// then hour, minute and second.
		if (Input.GetKeyDown (KeyCode.F2) && Global.debug) {
			System.DateTime now = System.DateTime.Now;
			string fileName = now.Year +
						now.Month.ToString ("D2") +
						now.Day.ToString ("D2") + "_" +
						now.Hour.ToString ("D2") +
						now.Minute.ToString ("D2") +
						now.Second.ToString ("D2") + ".png";

			Application.CaptureScreenshot ("D:\\tmp\\screenshots\\" + fileName);
		}

		// Escape toggles pause only while alive and before the level ends, and closing also clears
		// the weapon pie.
		if (Input.GetKeyDown (KeyCode.Escape)  && life > 0 && !levelFinished) {
			showMenu = !showMenu;
			if (!showMenu) {
				showWeaponMenu = false;
			}
		}

		// Space opens the pie at the cursor; a second press closes it only when the pie is the
		// open overlay, so pause isn't closed this way.
		if (Input.GetKeyDown (KeyCode.Space) && life > 0 && !levelFinished) {
			if (!showMenu)
			{
				showMenu = true;
				showWeaponMenu = true;

				menuX = (int)Input.mousePosition.x;
				// GUI y counts down from the top and mouse y counts up from the bottom, hence the
				// flip.
				menuY = Screen.height - (int)Input.mousePosition.y;
			}
			else if (showWeaponMenu)
			{
				showMenu = false;
				showWeaponMenu = false;
			}
		}

		// Debug toggles
		if (Input.GetKeyDown (Global.enemyStateKey)) {
			Global.showEnemyState = !Global.showEnemyState;
		}
		if (Input.GetKeyDown (Global.aStarKey)) {
			Global.showAStar = !Global.showAStar;
		}
		if (Input.GetKeyDown (Global.fovKey)) {
			Global.showFOV = !Global.showFOV;
		}

		// force to death screen 
		if (Time.time - timeDeath > 2 && life <= 0) {
			showMenu = true;
		}

		// Time, clicks and actions run only during Play with no overlay and while alive, so
		// totalLevelTime counts active play only.
		if (MenuManager.Get ().gameState != MenuManager.GameState.Play || showMenu || life <= 0) {
			return;
		}

		totalLevelTime += Time.deltaTime;

		if (Input.GetButtonDown ("Fire1")) {
			Action(GetMainAction());
		}

		if (Input.GetButtonDown ("Fire2")) {
			Action(GetSecondaryAction());
		}

		if (Input.GetButtonDown ("Fire3")) {
			Action(GetTertiaryAction());
		}

	}

	void FixedUpdate () 
	{
		if (MenuManager.Get().gameState != MenuManager.GameState.Play || showMenu)
		{
			return;
		}

		CheckAroundObjects ();

		if (controller && life > 0)
		{
			// Move input
			float leftHorizontal = Input.GetAxis ("Horizontal");
			float leftVertical = Input.GetAxis ("Vertical");

			Vector3 moveDirection = new Vector3 (leftHorizontal, 0, leftVertical);
			// Only lengths above 1 are normalized, so diagonals don't go faster but small analog
			// tilts stay slow; input (1,0,1) becomes about (0.71,0,0.71).
			if (moveDirection.magnitude > 1)
			{
				moveDirection.Normalize();
			}

			controller.Move (moveDirection * Time.deltaTime * speed);

			MoveUpdate (moveDirection.magnitude > 0);

			if (moveDirection.magnitude > 0)
			{
				// Turns to face movement only when moving, so standing still keeps the last
				// facing.
				transform.rotation = Quaternion.LookRotation(moveDirection);
			}
		}
		else
		{
			MoveUpdate (false);
		}

		// slash
		if (isSlashing)
		{
			SlashUpdate();
		}

		// hold
		if (isHolding)
		{
			HoldUpdate();
		}

		// outside LevelManager ?
		if (!Utils.IsInRange((int) transform.position.x, 0, levelManager.GetWidth()) || 
		    !Utils.IsInRange((int) transform.position.z, 0, levelManager.GetHeight())) {
			TestEndGame();
		}
	}

	/// <summary>
	/// Can be negative. Example: 2 goals, life 7, 1 kill, 0 alarms, 3 warnings, 45.3 s gives 2000 +
	/// 700 - 100 - 0 - 30 - 453 = 2117.
	/// </summary>
	public int ComputeScore()
	{
		return 1000 * nbGoals // goals
			+ life * 100 // life
				- nbKills * 100 // kills
				- nbAlarms * 50 // alarms
				- nbWarnings * 10 // warnings
				- (int) (totalLevelTime * 10); // time
	}

	float totalLevelTime = 0.0f;
	
	public void TestEndGame()
	{
		if (nbGoals == levelManager.GetNbGoalsMax()) {
			showMenu = true; 
			levelFinished = true;

			// set high score
			int scoreValue = ComputeScore ();
			string levelName = levelManager.GetLevelName ();
			// The key is the level name plus Global.statScore; PlayerPrefs.GetInt gives 0 for a
			// missing key, so a first non-negative score is stored, and an equal score overwrites.
			if (scoreValue >= PlayerPrefs.GetInt (levelName + Global.statScore)) {
				PlayerPrefs.SetInt (levelName + Global.statScore, scoreValue);
			}
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// Sizes come from screen width and fonts from height: a 1080 px tall screen gives (1080 / 32)
	/// * 0.5 = 16 pt.
	/// </summary>
	void OnGUI()
	{
		float width = Screen.width;
		float height = Screen.height;

		GUI.skin = skin;
		GUI.skin.label.fontSize = (int) ((height / 32.0f) * Global.fontScale);
		GUI.skin.button.fontSize = (int) ((height / 32.0f) * Global.fontScale);

		GUI.DrawTexture (new Rect (0.02f * width, 0.01f * width, 0.05f * width, 0.05f * width), lifeGuardIcon);
		// Life bar: a half-transparent track lifeMax segments long, each 0.015 of the screen
		// width, then the full bar sized by current life, each with its tip at the end. At 1920 px
		// and lifeMax 10 the track is 288 px, and life 4 fills 115.2 px.
		GUI.DrawTexture (new Rect (0.07f * width, 0.01f * width, 0.015f * width * lifeMax, 0.05f * width), lifeBladeIconA50);
		GUI.DrawTexture (new Rect (0.07f * width + 0.015f * width * lifeMax, 0.01f * width, 0.05f * width, 0.05f * width), lifeBladeTipIconA50);
		GUI.DrawTexture (new Rect (0.07f * width, 0.01f * width, 0.015f * width * life, 0.05f * width), lifeBladeIcon);
		GUI.DrawTexture (new Rect (0.07f * width + 0.015f * width * life, 0.01f * width, 0.05f * width, 0.05f * width), lifeBladeTipIcon);

		// mouse buttons
		GUI.DrawTexture (new Rect (0.96f * width, 0.03f * width, 0.03f * width, 0.03f * width), mouseLeft);
		GUI.DrawTexture (new Rect (0.96f * width, 0.085f * width, 0.03f * width, 0.03f * width), mouseRight);
		GUI.DrawTexture (new Rect (0.96f * width, 0.14f * width, 0.03f * width, 0.03f * width), mouseMiddle);

		// actions
		GUI.DrawTexture (new Rect (0.91f * width, 0.02f * width, 0.05f * width, 0.05f * width), blackCircle);
		GUI.DrawTexture (new Rect (0.91f * width, 0.02f * width, 0.05f * width, 0.05f * width), GetActionIcon(GetMainAction()));
		
		GUI.DrawTexture (new Rect (0.91f * width, 0.075f * width, 0.05f * width, 0.05f * width), blackCircle);
		GUI.DrawTexture (new Rect (0.91f * width, 0.075f * width, 0.05f * width, 0.05f * width), GetActionIcon(GetSecondaryAction()));
		
		GUI.DrawTexture (new Rect (0.91f * width, 0.13f * width, 0.05f * width, 0.05f * width), blackCircle);
		GUI.DrawTexture (new Rect (0.91f * width, 0.13f * width, 0.05f * width, 0.05f * width), GetActionIcon(GetTertiaryAction()));

		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		// The ammo count is drawn on the secondary slot only when it is ready to shoot with ammo
		// left.
		if (GetSecondaryAction() == Command.Shoot && ammo[(int) rangeWeapon] > 0)
		{
			Utils.OutlinedLabel(new Rect (0.91f * width, 0.075f * width, 0.05f * width, 0.05f * width), ammo[(int)rangeWeapon].ToString());
		}

		// texts
		GUI.DrawTexture (new Rect (0.02f * width, height - 0.08f * width, 0.03f * width, 0.03f * width), mouseMiddle); 
		GUI.DrawTexture (new Rect (0.02f * width, height - 0.05f * width, 0.03f * width, 0.03f * width), lifeBladeIconA50); 
		GUI.skin.label.alignment = TextAnchor.LowerLeft;
		Utils.OutlinedLabel (new Rect (0.06f * width, 0 , width, height - 0.05f * width), "Zoom");
		Utils.OutlinedLabel (new Rect (0.06f * width, 0, width, height - 0.02f * width), "Weapon menu");
		
		// obj text, not HUD !
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		int nbObjects = levelManager.GetNbGoalsMax() - nbGoals;
		string objString;

		if (nbObjects == 1)
		{
			objString = "Find the sword, and get away!";
		}
		else 
		{
			objString = "Find the " + nbObjects + " swords, and get away!";
		}
		
		// With every goal taken, this message replaces the count.
		if (nbGoals == levelManager.GetNbGoalsMax())
		{
			objString = "Now get out of the area!";
		}
		
		Utils.OutlinedLabel (new Rect (0, 0.02f * width, width, height), objString);
		GUI.skin.label.alignment = TextAnchor.UpperLeft;

		Menu ();
	}

	/// <summary>
	/// Runs each GUI event, so it also controls pause: timeScale 0 while any overlay is shown and 1
	/// otherwise.
	/// </summary>
	void Menu()
	{
		float width = Screen.width;
		float height = Screen.height;

		if (showMenu)
		{
			Time.timeScale = 0;
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;

			// Damage clamps life at 0, so this matches any death.
			if (life == 0) // game over
			{
				GUI.Box (new Rect (0, 0, width, height), string.Empty);
				Utils.OutlinedLabel(new Rect (0, 0, width, height / 2), "Game Over");
				if (Utils.OutlinedButton (new Rect (0.4f * width, 0.775f * height, 0.2f * width, 0.05f * height), "Try again")) {
					levelManager.ReLoadLevel();
				}
				if (Utils.OutlinedButton (new Rect (0.4f * width, 0.85f * height, 0.2f * width, 0.05f * height), "Main menu")) {
					// Reloads the scene that is currently loaded.
					Application.LoadLevel (Application.loadedLevel);
				}
			}
			else if (levelFinished)
			{
				GUI.Box (new Rect (0, 0, width, height), string.Empty);
				string scoreNames = "Swords (x 1000)\nLife (x 100)\nTime (x -10)\nKills (x -100)\nAlarms (x -50)\nWarnings (x -10)\n\nTotal Score ";
				string scoreValues = string.Empty
						+ nbGoals + "\n"
							+ life + "\n"
								+ totalLevelTime.ToString (".00") + " s\n"
									+ nbKills + "\n"
										+ nbAlarms + "\n"
											+ nbWarnings + "\n"
												+ "\n"
													+ ComputeScore ();
				string endText = "Congratulations!";
				if (levelManager.IsLastLevel()) {
					endText += " You finished the game!";
				}
				endText += "\n";
				Utils.OutlinedLabel (new Rect (0, 0, width, height / 4), endText);
				// TestEndGame saved the score before this screen, so a run that set the record
				// compares equal here and shows the message.
				if (ComputeScore () >= PlayerPrefs.GetInt (levelManager.GetLevelName () + Global.statScore)) {
					Utils.OutlinedLabel (new Rect (0, 0, width, height / 4), "\nNew high score!");
				}
				GUI.skin.label.alignment = TextAnchor.MiddleLeft;
				Utils.OutlinedLabel (new Rect (width / 4, height / 4, width / 2, height * 0.45f), scoreNames);
				GUI.skin.label.alignment = TextAnchor.MiddleRight;
				Utils.OutlinedLabel (new Rect (width / 4, height / 4, width / 2, height * 0.45f), scoreValues);
				GUI.skin.label.alignment = TextAnchor.MiddleCenter;
				if (!levelManager.IsLastLevel ()) {
					if (Utils.OutlinedButton (new Rect (0.4f * width, 0.7f * height, 0.2f * width, 0.05f * height), "Next Level")) {
						levelManager.LoadNextLevel();
					}
				}
				if (Utils.OutlinedButton (new Rect (0.4f * width, 0.775f * height, 0.2f * width, 0.05f * height), "Try again")) {
					levelManager.ReLoadLevel();
				}
				if (Utils.OutlinedButton (new Rect (0.4f * width, 0.85f * height, 0.2f * width, 0.05f * height), "Main menu")) {
					Application.LoadLevel (Application.loadedLevel);
				}
			}
			else if (showWeaponMenu) // menu pie
			{
				// Eight pie slots, of which only the first three have icons; slots 3 to 7 have
				// null icons, so they always draw nullIcon and their Kunai entries are never read.
				Texture2D[] icons = new Texture2D[]{kunaiIcon, bombIcon, mineIcon, null, null, null, null, null};
				Weapon[] weapons = new Weapon[]{Weapon.Kunai, Weapon.Bomb, Weapon.Mine, Weapon.Kunai, Weapon.Kunai, Weapon.Kunai, Weapon.Kunai, Weapon.Kunai};
				
				const int nbIcons = 8;
				float[] x = new float[nbIcons];
				float[] y = new float[nbIcons];
				float iconDistance = width * 0.075f;
				float numDistance = width * 0.1f;
				float iconScale = width * 0.05f;
				for (int i = 0; i < nbIcons; i++)
				{
					// Slot i sits i × 45° clockwise from the top: slot 0 is (0,-1), above the
					// cursor since GUI y points down, and slot 2 is (1,0), to the right. Icons are
					// 0.075 of the width out and counts 0.1.
					x[i] = Mathf.Sin((i * 2 * Mathf.PI) / nbIcons);
					y[i] = -Mathf.Cos((i * 2 * Mathf.PI) / nbIcons);
					
					if (icons[i] != null && ammo[(int)weapons[i]] > 0)
					{
						if (GUI.Button(new Rect(menuX + (-iconScale / 2) + iconDistance * x[i], menuY + (-iconScale / 2) + iconDistance * y[i], 
						                        iconScale, iconScale), icons[i], GUI.skin.customStyles[0]))
						{
							rangeWeapon = weapons[i];
							showMenu = false;
							showWeaponMenu = false;
						}
						
						Utils.OutlinedLabel(new Rect(menuX + (-iconScale / 2) + numDistance * x[i], menuY + (-iconScale / 2) + numDistance * y[i],
						                             iconScale, iconScale), ammo[(int) weapons[i]].ToString());
					}
					else
					{
						// An empty or out-of-ammo slot is drawn as a button whose click is
						// ignored.
						GUI.Button(new Rect(menuX + (-iconScale / 2) + iconDistance * x[i], menuY + (-iconScale / 2) + iconDistance * y[i], 
						                        iconScale, iconScale), nullIcon, GUI.skin.customStyles[0]);
					}
				}
			}
			else
			{
				GUI.Box (new Rect (0, 0, width, height), string.Empty);
				Utils.OutlinedLabel (new Rect (0, 0, width, height / 2), "Pause");
				if (Utils.OutlinedButton (new Rect (0.4f * width, 0.7f * height, 0.2f * width, 0.05f * height), "Resume")) {
					// Closing the overlay here lets Menu set timeScale back to 1 on the next GUI
					// pass.
					showMenu = !showMenu;
				}
				if (Utils.OutlinedButton (new Rect (0.4f * width, 0.775f * height, 0.2f * width, 0.05f * height), "Try again")) {
					levelManager.ReLoadLevel();
				}
				if (Utils.OutlinedButton (new Rect (0.4f * width, 0.85f * height, 0.2f * width, 0.05f * height), "Main menu")) {
					Application.LoadLevel (Application.loadedLevel);
				}
			}
			
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
		}
		else {
			Time.timeScale = 1;
		}
	}
}
