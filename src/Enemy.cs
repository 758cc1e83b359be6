/*
 * Drives one pooled enemy creature through a state machine held in the state field. Reset puts it
 * back in the free state and deactivates non-trigger enemies. Init places it on the ground and
 * leaves it idle with physics disabled. Provoked makes it run, CheckForAttack moves it to
 * attacking and schedules repeating damage, and ApplyDamage, Die and Remove end its life. The
 * target is the player unless Init received a FamilyMember mate, which is then chased and damaged
 * instead. Timed steps use Invoke and InvokeRepeating by method name, and Reset must run before
 * Init because Init relies on the cached transform and rigidbody that Reset assigns.
 */
using UnityEngine;
using System.Collections;
using EnergyBarToolkit;

public class Enemy : MonoBehaviour
{
	public GameObject model; // ref to game object for model
	/// <summary>
	/// End point of the obstacle linecast in CheckInFront; Reset moves it to the same height as the
	/// start of that line.
	/// </summary>
	public Transform lineCastEnd; // for smaller creatures

	public Constants.EnemyType type; // type of enemy
	public Constants.ExtraType extra;

	public int maxHealth = 80; // our default health
	public int rewardValue = 60; // reward given on kill
	
	public EnergyBar energyBar;
	public GameObject bloodEffect; // enemy blood spurt when hit
	public GameObject dieEffect;
	
	public LayerMask linecastTargetLayer;
	
	public bool canAttack; // this can attack
	
	public bool isSmall;
	/// <summary>
	/// Enemies with this flag initialize themselves in Start, are not made safe on trigger exit,
	/// are not reported to GameController on Remove, stay active after Reset, and skip ground
	/// placement and distance removal.
	/// </summary>
	public bool isColliderTriggerEnemy; // is in a trigger controlled by generator
	public bool canColliderTriggerEnemyBeAttacked; // can the trigger controlled enemy be attacked
	
	public bool canFly; // can enemy fly
	public bool canDrown; // can enemy drown
	
	public bool isBoss; // is enemy a boss
	
	public int damageValue; // damage that it can make while attacking
	public int speed; // speed that it is walking at when type is idle
	
	public float runAnimSpeed; // speed of running animation
	/// <summary>
	/// Scales the upward linecast offset for small enemies; with a collider half-height of 1 and a
	/// multiplier of 3, the line starts 1.5 above the collider center.
	/// </summary>
	public int smallColliderMultiplier = 1; // value for small enemy collider distance adjust
	public float attackAnimSpeed = 1; // speed of attack animation, default 1
	/// <summary>
	/// Attack starts within this distance, but it ends only at twice this distance, so with 10 the
	/// enemy keeps attacking anywhere from 10 to 20 units away.
	/// </summary>
	public float distanceCheckValue = 10; // check distance from player to make it attack
	
	/// <summary>
	/// The two height and center values are swapped in by Increase/DecreaseColliderHeight, and only
	/// when canFly is set.
	/// </summary>
	public float normalColliderHeight;
	public float flyingColliderHeight;
	
	public float normalColliderY;
	public float flyingColliderY;
	
	/// <summary>
	/// Entry 0 must exist because PlayIdleAnimation and DoPhysics read it; a second entry makes the
	/// idle loop alternate between two clips.
	/// </summary>
	public string[] idleAnimName; // names of the animations for idle state
	public string deathAnimName; // name of the animation that is played on death
	public string runningAnimName; // name of the animation that is played when running
	public string attackAnimName; // name of the animation that is played on attack
	/// <summary>
	/// An empty string turns off the water and land switching between swim and run clips.
	/// </summary>
	public string swimAnimName = "Swim"; // name of the animation that is played when working on water
	
	/// <summary>
	/// Fraction of the death clip length to wait before EnableRagdoll; a 2 s clip with 0.1 gives
	/// 0.2 s.
	/// </summary>
	public float ragdollEnableDelayMultiplier = 0.1f; // delay factor for enabling ragdoll
	
	public AudioSource deathSource; // death audio
	public AudioSource attackSource; // attack audio
	
	public Task task; // task that is completed
	
	public RagdollSwitcher ragdollSwitcher;
	
	private Constants.EnemyState state; // state var
	
	/// <summary>
	/// Filled from GameController in Reset and passed to Controller.UpdateKills as the kill
	/// category.
	/// </summary>
	private int typeNumber;
	private int health; // enemy health
	
	private int raycastCount = 1;
	
	/// <summary>
	/// Set true by Init and BecomeSafe, and set false through IsSafe when the enemy enters a
	/// generator trigger.
	/// </summary>
	private bool isSafe = false;
	private bool shouldStopLooking;
	/// <summary>
	/// Once Stop sets this, DoPhysics holds the enemy in place playing its attack or idle clip, and
	/// DecreasePlayerHealth no longer re-provokes it; only Reset clears it.
	/// </summary>
	private bool shouldStop;
	
	private bool isOnWater;
	/// <summary>
	/// Never set back to true in the shown code, so the boss alert plays at most once per instance.
	/// </summary>
	private bool canPlayBossAttackSound = true;
	
	private Rigidbody myRigidbody;
	private Transform myTransform;
	private Transform playerTransform;
	private Vector3 targetDir;
	private Vector3 targetForcedDir;
	private Renderer enemyRenderer;
	
	/// <summary>
	/// When non-null, every distance, direction and damage path uses this mate in place of the
	/// player.
	/// </summary>
	private FamilyMember playerMate;
	
	void Start ()
	{
		// Only trigger-controlled enemies initialize themselves; the others wait for external
		// Reset and Init calls.
		if (isColliderTriggerEnemy)
		{
			Reset();
			Init ();
		}
	}
	
	void OnDestroy ()
	{
		CancelInvoke();
	}
	
	void OnDisable ()
	{
		if (isColliderTriggerEnemy)
		{
			HideMiniMapItem();
		}
	}
	
	void OnCollisionEnter (Collision other)
	{
		// Die runs first because Remove only acts on a dead enemy; passing false skips sound,
		// rewards and boss progress.
		if (other.gameObject.CompareTag ("BoundaryCollider"))
		{
			Die (false);
			Remove ();
		}
		else if (other.gameObject.CompareTag ("Water"))
		{
			isOnWater = true;
			
			// The swim clip is applied only while running, so an attacking enemy keeps its attack
			// clip when it touches water.
			if (!swimAnimName.Equals(string.Empty) && state == Constants.EnemyState.kEnemyRunning && !model.GetComponent<Animation>().IsPlaying(swimAnimName))
			{
				model.GetComponent<Animation>().CrossFade (swimAnimName);
			}
		}
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.CompareTag ("EnemyGeneratorTrigger"))
		{
			KTPlayer player = GameController.SharedController().player;
			
			// Mates are never provoked by the generator trigger, and nothing here runs after the
			// player has died.
			if (player.State != Constants.PlayerState.kPlayerDead && extra != Constants.ExtraType.kExtraMate)
			{
				if (CanProvoke ())
				{
					Provoked ();
				}
				
				IsSafe = false;
			}
		}
	}
	
	void OnCollisionExit (Collision other)
	{
		if (other.gameObject.CompareTag ("Water"))
		{
			// A fish or crocodile leaving water turns back. The guard stops a second exit from
			// replacing a turn already under way, and DoPhysics finishes the turn.
			if (type == Constants.EnemyType.kEnemyFish || type == Constants.EnemyType.kEnemyCroc)
			{
				if (state != Constants.EnemyState.kEnemeyChangingForcedDirection)
				{
					targetForcedDir = myTransform.forward * -1;
					state = Constants.EnemyState.kEnemeyChangingForcedDirection;
				}
			}
			
			isOnWater = false;
			
			if (!swimAnimName.Equals(string.Empty) && state == Constants.EnemyState.kEnemyRunning && !model.GetComponent<Animation>().IsPlaying(runningAnimName))
			{
				model.GetComponent<Animation>().CrossFade (runningAnimName);
			}
		}
	}
	
	void OnTriggerExit (Collider other)
	{
		// Trigger-controlled enemies are excluded, so only spawned enemies become safe when they
		// leave the generator area.
		if (other.gameObject.CompareTag ("EnemyGeneratorTrigger") && !isColliderTriggerEnemy)
		{
			print (myTransform.name + " got safe trigger exit");
			BecomeSafe ();
		}
	}
	
	void Update ()
	{
		// Dead, idle and free enemies do nothing per frame.
		if (state == Constants.EnemyState.kEnemyRunning || state == Constants.EnemyState.kEnemyChangingDirection || state == Constants.EnemyState.kEnemyAttacking)
		{
			if (state == Constants.EnemyState.kEnemyAttacking || state == Constants.EnemyState.kEnemyRunning)
			{
				if (canAttack)
				{
					CheckForAttack ();
				}
			}
			
			// Slope alignment is skipped while attacking and whenever GameController disallows
			// interaction.
			if (state != Constants.EnemyState.kEnemyAttacking && GameController.SharedController().CanInteract)
			{
				RotateOnSlope ();
			}
		}
	}

	void FixedUpdate ()
	{
		DoPhysics ();
	}
	
	/// <summary>
	/// Used when the enemy is provoked and when it attacks on water; DecreaseColliderHeight
	/// restores the normal values on land, when idle and at death.
	/// </summary>
	void IncreaseColliderHeight ()
	{
		if (canFly)
		{
			BoxCollider cl = GetComponent<BoxCollider>();
		
			cl.size = new Vector3 (cl.size.x, flyingColliderHeight, cl.size.z);
			cl.center = new Vector3 (cl.center.x, flyingColliderY, cl.center.z);
		}
	}
	
	void DecreaseColliderHeight ()
	{
		if (canFly)
		{
			BoxCollider cl = GetComponent<BoxCollider>();
		
			cl.size = new Vector3 (cl.size.x, normalColliderHeight, cl.size.z);
			cl.center = new Vector3 (cl.center.x, normalColliderY, cl.center.z);
		}
	}
	
	/// <summary>
	/// Called every frame while running or attacking. The first frame in range switches to
	/// attacking once, and each frame in range then turns the enemy horizontally toward its target.
	/// Leaving the attack needs twice the distance, which stops it flickering at the edge.
	/// </summary>
	void CheckForAttack ()
	{
		float distance = 0;
		
		if (playerMate == null)
		{
			distance = Vector3.Distance (myTransform.position, playerTransform.position);
		}
		else
		{
			distance = Vector3.Distance (myTransform.position, playerMate.transform.position);
		}
		
		if (distance <= distanceCheckValue) // can attack player
		{
			if (state != Constants.EnemyState.kEnemyAttacking)
			{
				state = Constants.EnemyState.kEnemyAttacking;
				
				model.GetComponent<Animation>()[attackAnimName].speed = attackAnimSpeed;
				CancelInvoke ("ContinueIdleAnimation");
				model.GetComponent<Animation>().CrossFade (attackAnimName);
				
				if (isOnWater)
				{
					IncreaseColliderHeight ();
				}
				else
				{
					DecreaseColliderHeight ();
				}
				
				// Cancelling first keeps two damage schedules from stacking when the attack is
				// entered again.
				CancelInvoke ("DecreasePlayerHealth");
				CheckForPlayerRotation ();
				
				float animLength = model.GetComponent<Animation>().GetClip (attackAnimName).length;
				// Damage ticks at half the clip length and then every half clip: a 1.2 s clip
				// ticks at 0.6 s, 1.2 s and so on. Each player tick deals damageValue / 2 with
				// integer division, so 15 gives 7 per tick.
				InvokeRepeating ("DecreasePlayerHealth", animLength / 2, animLength / 2);
				
				if (attackSource)
				{
					attackSource.Play();
				}
			}
			
			if (playerMate == null)
			{
				targetDir = Vector3.Normalize (playerTransform.position - myTransform.position);
			}
			else
			{
				targetDir = Vector3.Normalize (playerMate.transform.position - myTransform.position);
			}
			
			targetDir.y = 0; // remain at same height
		
			myTransform.forward = Vector3.Slerp (myTransform.forward, targetDir, Time.deltaTime * 2); // factor can be replaced with enemy turn speed to make it more realistic based on enemy type
		}
		else if (state == Constants.EnemyState.kEnemyAttacking && distance >= (distanceCheckValue * 2)) // got out of attack radius, back to provoked state
		{
			CancelInvoke ("DecreasePlayerHealth");
			Provoked (true); // back to provoked state
		}
	}
	
	void PlayBossSound ()
	{
		// Runs only for bosses and only on the first provocation.
		if (canPlayBossAttackSound && isBoss)
		{
			canPlayBossAttackSound = false;
			GameController.SharedController().ShowAchNotification ("The Boss is After You!", 12);
			GameController.SharedController().soundManager.PlayBossAttackSound ();
		}
	}
	
	void StopLooking ()
	{
		if (playerMate == null)
		{
			playerTransform.GetComponent<KTPlayer> ().StopLookAt (gameObject.GetComponent<Enemy> ());
		}
	}
	
	/// <summary>
	/// Only the player is asked to face the enemy; MakeLookAt's result is kept in
	/// shouldStopLooking.
	/// </summary>
	void CheckForPlayerRotation ()
	{
		if (playerMate == null)
		{
			KTPlayer player = playerTransform.GetComponent<KTPlayer> ();
			shouldStopLooking = player.MakeLookAt (gameObject.GetComponent<Enemy> ());
		}
	}
	
	/// <summary>
	/// Runs as the repeating attack tick. It hits when the enemy is still attacking and in range.
	/// It makes the enemy safe (which cancels this tick) if the target cannot take damage.
	/// Otherwise it re-provokes the enemy unless Stop was called. Re-provoking leaves this tick
	/// scheduled until CheckForAttack restarts it on the next attack.
	/// </summary>
	void DecreasePlayerHealth ()
	{
		float distance = 0;
		
		if (playerMate == null)
		{
			distance = Vector3.Distance (myTransform.position, playerTransform.position);
			
			KTPlayer player = playerTransform.GetComponent<KTPlayer> ();
			
			if (state == Constants.EnemyState.kEnemyAttacking && player.CanTakeDamage () && distance <= distanceCheckValue)
			{
				GameController.SharedController().ApplyPlayerDamage (damageValue / 2);			
				player.TakeDamage ();
				CheckForPlayerRotation ();
			}
			else if (!player.CanTakeDamage ())
			{
				BecomeSafe ();
			}
			else if (!shouldStop)
			{
				Provoked (true);
			}
		}
		else
		{
			// The mate branch works like the player branch, but the mate applies its own damage
			// and no GameController damage amount is used.
			distance = Vector3.Distance (myTransform.position, playerMate.transform.position);
			
			if (state == Constants.EnemyState.kEnemyAttacking && playerMate.CanBeAttacked () && distance <= distanceCheckValue)
			{
				playerMate.ApplyDamage ();
				CheckForPlayerRotation ();
			}
			else if (!playerMate.CanBeAttacked ())
			{
				BecomeSafe ();
			}
			else if (!shouldStop)
			{
				Provoked (true);
			}
		}
	}
	
	/// <summary>
	/// Casts a line from the collider center, offset vertically, to lineCastEnd. A hit on the
	/// player, another enemy or terrain puts the enemy in the changing-direction state and spins it
	/// at 1000 degrees per second about its up axis. A clear line returns it to running.
	/// </summary>
	void CheckInFront ()
	{
		RaycastHit hit;
		float offsetY = 0;
		
		if (isSmall)
		{
			// extents.y / 2 is a quarter of the collider height: small enemies cast above the
			// center, others below it, so with extents.y 2 a large enemy casts 1 unit under its
			// center.
			offsetY = (GetComponent<Collider>().bounds.extents.y / 2) * smallColliderMultiplier;
		}
		else
		{
			offsetY = -(GetComponent<Collider>().bounds.extents.y / 2);
		}
		
		bool fwd = Physics.Linecast (new Vector3 (GetComponent<Collider>().bounds.center.x,
												  GetComponent<Collider>().bounds.center.y + offsetY,
												  GetComponent<Collider>().bounds.center.z),
									 lineCastEnd.position,
									 out hit);
		
		if (fwd)
		{
			if (hit.transform.CompareTag ("Player") || hit.transform.GetComponent<Enemy>() || hit.transform.CompareTag ("Terrain"))
			{
				if (hit.transform.gameObject != gameObject)
				{
					if (state != Constants.EnemyState.kEnemyChangingDirection)
					{
						state = Constants.EnemyState.kEnemyChangingDirection;
					}
					
					myTransform.Rotate (Vector3.up * Time.deltaTime * 1000);
				}
			}
		}
		else
		{
			if (state == Constants.EnemyState.kEnemyChangingDirection)
			{
				state = Constants.EnemyState.kEnemyRunning;
			}
		}
	}
	
	/// <summary>
	/// Scheduled every 2 or 5 seconds by Init. It removes a player-chasing spawned enemy more than
	/// 300 units away; mate-chasing and free enemies are never removed here.
	/// </summary>
	void CheckForRemoval ()
	{
		float distance = 0;
		
		if (playerMate == null)
		{
			distance = Vector3.Distance (myTransform.position, playerTransform.position);
			
			if (!isColliderTriggerEnemy && distance > 300 && !IsFree ()) // a free one was removed already
			{
				Die (false);
				Remove ();
			}
		}
	}
	
	/// <summary>
	/// A negative x in the enemy's local space means the target is to its left.
	/// </summary>
	bool isPlayerOnLeft ()
	{
		Vector3 localPos = Vector3.zero; 
		
		if (playerMate == null)
		{
			localPos = myTransform.InverseTransformPoint (playerTransform.position);
		}
		else
		{
			localPos = myTransform.InverseTransformPoint (playerMate.transform.position);
		}
	
		if (localPos.x < 0)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Attackers start straight ahead and DoPhysics then steers them at the target; other enemies
	/// start out heading the way their target faces.
	/// </summary>
	void CalculateInitialDirection ()
	{
		if (canAttack)
		{
			targetDir = myTransform.forward; // just keep going forward
		}
		else
		{
			if (playerMate == null)
			{
				targetDir = playerTransform.forward; // initial move direction is player forward
			}
			else
			{
				targetDir = playerMate.transform.forward; // initial move direction is player forward
			}
		}
	}
	
	/// <summary>
	/// moveDirection points away from the target. targetDir is rewritten only when its vertical
	/// component is beyond ±0.02, and otherwise keeps its previous value.
	/// </summary>
	void CalculateMoveDirection ()
	{
		// get direction from player
		Vector3 moveDirection = Vector3.zero;
		
		if (playerMate == null)
		{
			moveDirection = myTransform.position - playerTransform.position;
		}
		else
		{
			moveDirection = myTransform.position - playerMate.transform.position;
		}
		
		moveDirection.Normalize (); // normalize for use as direction
		
		Vector3 onlyFwd = myTransform.InverseTransformDirection (myTransform.forward);
		
		// if the direction of target is right/left to our forward
		if (moveDirection.y > 0.02f || moveDirection.y < -0.02f)
		{
			if (isPlayerOnLeft ())
			{
				// The local vector (±0.4, 0, 1) turns about 22 degrees off forward, toward the
				// side opposite the target.
				targetDir = myTransform.TransformDirection (new Vector3 (0.4f, onlyFwd.y, onlyFwd.z));
			}
			else
			{
				targetDir = myTransform.TransformDirection (new Vector3 (-0.4f, onlyFwd.y, onlyFwd.z));
			}
		}
	}
	
	void DoPhysics ()
	{
		// Idle passes this check but only the running state moves, so an idle enemy is left alone.
		if (state == Constants.EnemyState.kEnemyRunning || state == Constants.EnemyState.kEnemyIdle)
		{
			if (state == Constants.EnemyState.kEnemyRunning)
			{			
				if (canAttack)
				{
					if (playerMate == null)
					{
						targetDir = Vector3.Normalize (playerTransform.position - myTransform.position);
					}
					else
					{
						targetDir = Vector3.Normalize (playerMate.transform.position - myTransform.position);
					}
					
					// Removing the vertical part keeps the enemy from tilting toward a target
					// above or below it.
					targetDir.y = 0; // remain at same height
				}
				else
				{
					CalculateMoveDirection ();
				}
				
				if (!shouldStop)
				{
					myTransform.forward = Vector3.Slerp (myTransform.forward, targetDir, Time.fixedDeltaTime * 2);// factor can be replaced with enemy turn speed to make it more realistic based on enemy type
				
					// Inside FixedUpdate, Time.deltaTime returns the fixed step, so speed 300 with
					// a 0.02 s step gives 6 units per second. Vertical velocity is kept so gravity
					// still applies.
					Vector3 forceDir = myTransform.forward * speed * Time.deltaTime;
				
					forceDir.y = myRigidbody.velocity.y;
				
					myRigidbody.velocity = forceDir;
				}
				else
				{
					// Eases horizontal velocity toward zero by 10 × fixedDeltaTime of the gap each
					// step, keeping vertical velocity.
					myRigidbody.velocity = Vector3.Lerp (myRigidbody.velocity, new Vector3 (0, myRigidbody.velocity.y, 0), Time.fixedDeltaTime * 10);
					
					if (canAttack)	
					{
						if (!model.GetComponent<Animation>().IsPlaying(attackAnimName))
						{
							model.GetComponent<Animation>().CrossFade (attackAnimName);
						}
					}
					else
					{
						if (!model.GetComponent<Animation>().IsPlaying (idleAnimName[0]))
						{
							model.GetComponent<Animation>().CrossFade (idleAnimName[0]);
						}
					}
				}
			}
		}
		else if (state == Constants.EnemyState.kEnemeyChangingForcedDirection)
		{
			// The forced turn uses a factor of 10, five times faster than normal steering. It ends
			// once the forward vector is within 0.1 of the target and the enemy resumes running.
			myTransform.forward = Vector3.Slerp (myTransform.forward, targetForcedDir, Time.fixedDeltaTime * 10);
			
			float dist = Vector3.Distance (myTransform.forward, targetForcedDir);
			
			if (dist < 0.1f)
			{
				state = Constants.EnemyState.kEnemyRunning;
			}
		}
	}
	
	void RotateOnSlope ()
	{
		AdjustRotation ();
	}
	
	/// <summary>
	/// Casts straight down from the collider center for extents.y × 5 (× 10 for small enemies). On
	/// terrain or water it eases the up vector toward the surface normal. On any other surface it
	/// clears pitch and roll, and with no hit it leaves the rotation unchanged.
	/// </summary>
	void AdjustRotation ()
	{
		RaycastHit hit;
		Ray ray = new Ray (GetComponent<Collider>().bounds.center, Vector3.down);
		
		float val = 5;
		
		if (isSmall)
		{
			val = 10;
		}
		
		if (Physics.Raycast (ray, out hit, GetComponent<Collider>().bounds.extents.y * val))
		{
			if (hit.transform.tag.Equals ("Terrain") || hit.transform.tag.Equals ("Water"))
			{
				Quaternion newRotation = Quaternion.FromToRotation (transform.up, hit.normal) * myTransform.rotation;
				newRotation.eulerAngles = new Vector3 (newRotation.eulerAngles.x, newRotation.eulerAngles.y, newRotation.eulerAngles.z);
			
				myTransform.rotation = Quaternion.Lerp (myTransform.rotation, newRotation, Time.deltaTime * 10);
			}
			else
			{
				myTransform.localEulerAngles = new Vector3 (0, myTransform.localEulerAngles.y, 0);
			}
		}
	}
	
	void CheckForTask ()
	{
		if (task)
		{
			task.Activate ();
		}
	}
	
	void FreezeAllConstraints ()
	{
		myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
	}
		
	/// <summary>
	/// true marks a kill by the player: death sound, boss and clan progress, energy refill and the
	/// mate-saved message. false is the silent path used for boundary, placement and distance
	/// removal.
	/// </summary>
	void Die (bool shouldPlaySound)
	{
		energyBar.gameObject.SetActive (false);
		state = Constants.EnemyState.kEnemyDead;
		
		myRigidbody.velocity = new Vector3 (0, myRigidbody.velocity.y, 0);
		
		// Flyers and drowning enemies keep vertical movement for 2 seconds so they can fall or
		// sink, then freeze completely.
		if (canFly || (canDrown && isOnWater))
		{
			myRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
			Invoke ("FreezeAllConstraints", 2);
		}
		else
		{
			myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
		}
		
		if (shouldPlaySound)
		{
			if (deathSource)
			{
				deathSource.Play();
			}
			
			// Bosses are matched by exact GameObject name, so renaming an instance changes which
			// progress branch runs. Each boss unlocks itself, and the first-tier bosses also
			// schedule a clan.
			if (myTransform.name.Equals ("GOATBoss"))
			{
				GameController.SharedController().ShowBossAlert ();
				GameController.SharedController().ScheduleMountainEnemyClan ();
				CheckForTask ();
				Controller.UnlockGoatBoss ();
			}
			else if (myTransform.name.Equals ("GOATBossSuper"))
			{
				GameController.SharedController().ShowBossAlert ();
				CheckForTask ();
				Controller.UnlockGoatSuperBoss ();
			}
			else if (myTransform.name.Equals ("GIANT_VIPERBoss"))
			{
				GameController.SharedController().ShowBossAlert ();
				GameController.SharedController().ScheduleShadowEnemyClan ();
				CheckForTask ();
				Controller.UnlockSnakeBoss ();
			}
			else if (myTransform.name.Equals ("GIANT_VIPERBossSuper"))
			{
				GameController.SharedController().ShowBossAlert ();
				CheckForTask ();
				Controller.UnlockSnakeSuperBoss ();
			}
			else if (myTransform.name.Equals ("WolfSVBig"))
			{
				GameController.SharedController().ShowBossAlert ();
				GameController.SharedController().ScheduleGreyBeardEnemyClan ();
				CheckForTask ();
				Controller.UnlockWolfBoss ();
			}
			else if (myTransform.name.Equals ("WolfSVBigBoss"))
			{
				GameController.SharedController().ShowBossAlert ();
				CheckForTask ();
				Controller.UnlockWolfSuperBoss ();
			}
			else if (myTransform.name.Equals ("Bear_Polar_LowpolyBig"))
			{
				GameController.SharedController().ShowBossAlert ();
				GameController.SharedController().ScheduleShortHairEnemyClan ();
				CheckForTask ();
				Controller.UnlockBearBoss ();
			}
			else if (myTransform.name.Equals ("Bear_Polar_LowpolyBigSuper"))
			{
				GameController.SharedController().ShowBossAlert ();
				CheckForTask ();
				Controller.UnlockBearSuperBoss ();
			}
			else if (myTransform.name.Equals ("LIONBoss"))
			{
				GameController.SharedController().ShowBossAlert ();
				CheckForTask ();
				Controller.UnlockLionBoss ();
			}
			else if (myTransform.name.Equals ("LIONBossSuper"))
			{
				GameController.SharedController().ShowBossAlert ();
				CheckForTask ();
				Controller.UnlockLionSuperBoss ();
			}
			else if (myTransform.name.Equals ("CROCODILEBoss"))
			{
				GameController.SharedController().ShowBossAlert ();
				CheckForTask ();
				Controller.UnlockCrocBoss ();
			}
			else if (myTransform.name.Equals ("CROCODILEBossSuper"))
			{
				GameController.SharedController().ShowBossAlert ();
				CheckForTask ();
				Controller.UnlockCrocSuperBoss ();
			}
			else if (myTransform.name.Equals ("GreyClan"))
			{
				// Clan numbers 1 to 4 here must match the IsEnemyClanKilled checks in Init.
				KillEnemyClan (1);
				GameController.SharedController().ScheduleWolfSuperBoss ();
				GameController.SharedController().ScheduleCrocSuperBoss ();
				CheckForTask ();
			}
			else if (myTransform.name.Equals ("MountainClan"))
			{
				KillEnemyClan (2);
				GameController.SharedController().ScheduleGoatSuperBoss ();
				CheckForTask ();
			}
			else if (myTransform.name.Equals ("ShadowClan"))
			{
				KillEnemyClan (3);
				GameController.SharedController().ScheduleSnakeSuperBoss ();
				CheckForTask ();
			}
			else if (myTransform.name.Equals ("ShortHairClan"))
			{
				KillEnemyClan (4);
				GameController.SharedController().ScheduleLionSuperBoss ();
				GameController.SharedController().ScheduleBearSuperBoss ();
				CheckForTask ();
			}
			
			GameController.SharedController().RefillEnergy ();
			
			if (playerMate != null)
			{
				GameController.SharedController().StopSaveTimer ();
				GameController.SharedController().ShowMessage ("Mate Saved!");
			}
			
			if (type == Constants.EnemyType.kEnemyFish)
			{
				myRigidbody.AddForce (Vector3.up * 60, ForceMode.Impulse);
			}
		}
		
		// A death clip plays and then hands over to the ragdoll. Without one, the die effect plays
		// and the renderer is hidden after 0.25 s, with the collider set to trigger.
		if (model.GetComponent<Animation>()[deathAnimName] != null)
		{
			CancelInvoke ("ContinueIdleAnimation");
			
			model.GetComponent<Animation>().CrossFade (deathAnimName);
			
			DecreaseColliderHeight ();
			
			float animLength = model.GetComponent<Animation>().GetClip (deathAnimName).length;
			Invoke ("EnableRagdoll", animLength * ragdollEnableDelayMultiplier);
		}
		else if (dieEffect != null)
		{
			GetComponent<Collider>().isTrigger = true;
			
			// Switching the effect off first makes a pooled effect that is still active from an
			// earlier death start again.
			if (dieEffect.activeSelf)
			{
				dieEffect.SetActive (false);
			}
			
			dieEffect.SetActive (true);
			StartCoroutine (TurnOffRenderer ());
		}
		
		HideMiniMapItem ();
		UnRegisterForVolumeEvents ();
		
		// Clearing the tag makes tag lookups stop treating the body as an enemy; Init restores the
		// tag from GameController.GetEnemyTag.
		gameObject.tag = "Untagged";
		
		if (canDrown && isOnWater)
		{
			// Makes the collider a trigger so a drowned body no longer rests on the water
			// collider.
			GetComponent<BoxCollider>().isTrigger = true;
		}
		
		StopLooking ();
	}
	
	/// <summary>
	/// Stops animation, destroys the root Rigidbody and disables the box collider so the ragdoll's
	/// own bodies take over.
	/// </summary>
	void EnableRagdoll ()
	{
		if (ragdollSwitcher != null)
		{
			model.GetComponent<Animation>().Stop ();
			Destroy (GetComponent<Rigidbody>());
			GetComponent<BoxCollider>().enabled = false;
			ragdollSwitcher.EnableRagdoll (true);
		}
	}
	
	void KillEnemyClan (int clanNumber)
	{
		// Controller returns true when this kill completes all clans, which selects the all-clans
		// message instead of the single-clan tip.
		bool badge = Controller.KillEnemyClan (clanNumber);
				
		if (badge)
		{
			GameController.SharedController().ShowAchNotification ("All Clans have been Defeated!!", 15);
			GameController.SharedController().soundManager.PlayAllClanBossesDefeatSound ();
		}
		else
		{
			GameController.SharedController().ShowTipText ("Clan Boss Defeated!", 3);
			GameController.SharedController().soundManager.PlayClanBossDefeatSound ();
		}
	}
	
	void HideMiniMapItem ()
	{
		if (GetComponent<bl_MiniMapItem>())
		{
			GetComponent<bl_MiniMapItem>().DestroyItem (true);
		}
	}
	
	IEnumerator TurnOffRenderer ()
	{
		yield return new WaitForSeconds (0.25f);
		if (gameObject.GetComponentInChildren<Renderer>())
		{
			gameObject.GetComponentInChildren<Renderer>().enabled = false;
		}
	}
	
	/// <summary>
	/// ApplyDamage calls this before Die, so kills and currency are counted only for player kills.
	/// </summary>
	void UpdateStats ()
	{
		Controller.UpdateKills (typeNumber, 1);
		Controller.UpdateCurrency (rewardValue);
		
		GameController.SharedController().UpdateData (rewardValue, type, extra);
	}
	
	/// <summary>
	/// Idle loop: clip 0, then clip 1 via ContinueIdleAnimation if present, then back here via
	/// RepeatIdleAnimation. With a 2 s and a 3 s clip the cycle is 5 s. The chain stops once the
	/// state leaves free or idle, and Provoked and attack start cancel ContinueIdleAnimation.
	/// </summary>
	void PlayIdleAnimation ()
	{
		if (state == Constants.EnemyState.kEnemyFree || state == Constants.EnemyState.kEnemyIdle)
		{
			model.GetComponent<Animation>().CrossFade (idleAnimName[0]);
			DecreaseColliderHeight ();
		
			if (idleAnimName.Length > 1)
			{
				CancelInvoke ("ContinueIdleAnimation");
				
				float animLength = model.GetComponent<Animation>()[idleAnimName[0]].length;
				Invoke ("ContinueIdleAnimation", animLength);
			}
		}
	}
	
	void ContinueIdleAnimation ()
	{
		if (state == Constants.EnemyState.kEnemyFree || state == Constants.EnemyState.kEnemyIdle)
		{
			model.GetComponent<Animation>().CrossFade (idleAnimName[1]);
			DecreaseColliderHeight ();

			float animLength = model.GetComponent<Animation>()[idleAnimName[1]].length;
			Invoke ("RepeatIdleAnimation", animLength);
		}
	}
	
	void RepeatIdleAnimation ()
	{
		PlayIdleAnimation ();
	}
	
	IEnumerator StopBlood ()
	{
		yield return new WaitForSeconds (1.0f);
		bloodEffect.SetActive (false);
	}
	
	/// <summary>
	/// Editor line for the obstacle cast; it always uses the below-center offset, even for small
	/// enemies.
	/// </summary>
	void OnDrawGizmos ()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawLine (new Vector3 (GetComponent<Collider>().bounds.center.x,
									  GetComponent<Collider>().bounds.center.y - GetComponent<Collider>().bounds.extents.y / 2,
									  GetComponent<Collider>().bounds.center.z),
						 lineCastEnd.position);
	}
	
	/// <summary>
	/// Acts on idle enemies, or on any living enemy when forced. EnableComponents runs before the
	/// state becomes running, because it only acts in idle, free or forced-turn states.
	/// </summary>
	public void Provoked (bool isForced = false)
	{
		if (state == Constants.EnemyState.kEnemyIdle || (isForced && state != Constants.EnemyState.kEnemyDead))
		{
			EnableComponents (true);
			
			// A frozen body is loosened to rotation-only constraints so it can move again; any
			// other constraints are left as they are.
			if (myRigidbody.constraints == RigidbodyConstraints.FreezeAll)
			{
				myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			}
			
			CalculateInitialDirection ();
			state = Constants.EnemyState.kEnemyRunning;
			
			CancelInvoke ("ContinueIdleAnimation");
			
			if (isOnWater && !swimAnimName.Equals(string.Empty))
			{
				model.GetComponent<Animation>().CrossFade (swimAnimName);
			}
			else
			{
				model.GetComponent<Animation>().CrossFade (runningAnimName);
			}
			
			IncreaseColliderHeight ();
			
			PlayBossSound ();
		}
	}
	
	/// <summary>
	/// Returns the enemy to the free pooled state with full health and cancels every pending
	/// invoke. Non-trigger enemies are deactivated, so the spawner must activate them and call
	/// Init.
	/// </summary>
	public void Reset ()
	{
		if (model == null)
		{
			model = gameObject;
		}
		
		shouldStopLooking = false;
		
		CancelInvoke ();
		
		// The player transform is cached once and kept across resets.
		if (GameController.SharedController().player != null && playerTransform == null)
		{
			playerTransform = GameController.SharedController().player.transform;
		}
		
		playerMate = null;
		
		state = Constants.EnemyState.kEnemyFree;
		
		PlayIdleAnimation ();
		
		health = maxHealth;
		
		shouldStop = false;
		
		GetComponent<Collider>().isTrigger = false;
		
		myTransform = transform;
		myRigidbody = GetComponent<Rigidbody>();
		
		if (enemyRenderer == null)
		{
			enemyRenderer = GetComponentInChildren<Renderer>();
		}
		
		typeNumber = GameController.SharedController().GetEnemyTypeNumber (type);
		
		model.GetComponent<Animation>()[runningAnimName].speed = runAnimSpeed;
		myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
		
		float offsetY = 0;
		
		if (isSmall)
		{
			offsetY = (GetComponent<Collider>().bounds.extents.y / 2) * smallColliderMultiplier;
		}
		else
		{
			offsetY = -(GetComponent<Collider>().bounds.extents.y / 2);
		}
		
		if (gameObject.GetComponentInChildren<Renderer>() && gameObject.GetComponentInChildren<Renderer>().enabled == false)
		{
			gameObject.GetComponentInChildren<Renderer>().enabled = true;
		}
		
		// Aligns the line end with the line start height computed above, so the obstacle cast runs
		// level.
		lineCastEnd.position = new Vector3 (lineCastEnd.position.x,
											GetComponent<Collider>().bounds.center.y + offsetY,
											lineCastEnd.position.z);
		
		if (!isColliderTriggerEnemy)
		{
			gameObject.SetActive (false);
		}
	}
	
	/// <summary>
	/// A null mate means the player is the target.
	/// </summary>
	public void Init (FamilyMember mate = null)
	{	
		if (model == null)
		{
			model = gameObject;
		}
		
		if (ragdollSwitcher != null)
		{
			ragdollSwitcher.EnableRagdoll (false);
		}
		
		playerMate = mate;
		
		shouldStopLooking = false;
		
		isSafe = true;
		
		// Rotation is cleared before the ground alignment below, so leftover tilt from an earlier
		// life is not carried over.
		myTransform.eulerAngles = Vector3.zero;
		gameObject.tag = GameController.SharedController().GetEnemyTag (type);
				
		state = Constants.EnemyState.kEnemyIdle;
		
		energyBar.gameObject.SetActive (true);
		
		energyBar.SetValueMax (maxHealth);
		energyBar.SetValueCurrent (health);
		
		FilledRendererUGUI r = energyBar.gameObject.GetComponent<EnergyBarToolkit.FilledRendererUGUI>();
		r.spriteBarColor = Color.green;
		
		myRigidbody.drag = 0;
		
		if (attackSource)
		{
			attackSource.volume = Controller.GetSFXValue ();
		}
		
		if (deathSource)
		{
			deathSource.volume = Controller.GetSFXValue ();
		}
		
		if (canDrown)
		{
			GetComponent<BoxCollider>().isTrigger = false;
		}
		
		if (!isColliderTriggerEnemy)
		{
			RaycastHit hit;
			
			// Spawn placement on the ground below. It removes fish and crocodiles over terrain,
			// eagles, rabbits and snakes over water, and any enemy over another surface or over
			// nothing.
			if (Physics.Raycast (myTransform.position, Vector3.down, out hit, Mathf.Infinity))
			{
				if (hit.transform.tag.Equals ("Terrain") || hit.transform.tag.Equals ("Water"))
				{
					if ((type == Constants.EnemyType.kEnemyFish || type == Constants.EnemyType.kEnemyCroc) && hit.transform.tag.Equals ("Terrain"))
					{
						Die (false);
						Remove();
					}
					else if ((type == Constants.EnemyType.kEnemyEagle || type == Constants.EnemyType.kEnemyRabbit || type == Constants.EnemyType.kEnemySnake) && hit.transform.tag.Equals ("Water"))
					{
						Die (false);
						Remove();
					}
					else
					{
						Vector3 newPos = hit.point;
						
						// Crocodiles are raised 2 units and eagles 0.05 units above the hit point.
						if (type == Constants.EnemyType.kEnemyCroc)
						{
							newPos.y += 2;
						}
						else if (type == Constants.EnemyType.kEnemyEagle)
						{
							newPos.y += 0.05f;
						}
						
						myTransform.position = newPos;
						
						Quaternion newRotation = Quaternion.FromToRotation (transform.up, hit.normal) * myTransform.rotation;
						newRotation.eulerAngles = new Vector3 (newRotation.eulerAngles.x, newRotation.eulerAngles.y, newRotation.eulerAngles.z);
					
						// Only a fraction of the rotation toward the surface normal is applied
						// here; AdjustRotation continues it once the enemy is running.
						myTransform.rotation = Quaternion.Lerp (myTransform.rotation, newRotation, Time.deltaTime * 10);
					}
				}
				else
				{
					Die (false);
					Remove();
				}
			}
			else
			{
				Die (false);
				Remove();
			}
		}
		
		DecreaseColliderHeight ();
		
		// check boss stuff
		int intervalValue = 5; // removal check interval
		
		if (canAttack)
		{
			intervalValue = 2; // attackers are checked more often
		}
		
		// Hides first-tier bosses already unlocked and clans already defeated, so they do not
		// appear again.
		if ((myTransform.name.Equals ("GOATBoss") && Controller.IsGoatBossUnlocked ()) ||
			(myTransform.name.Equals ("GIANT_VIPERBoss") && Controller.IsSnakeBossUnlocked ()) ||
			(myTransform.name.Equals ("WolfSVBig") && Controller.IsWolfBossUnlocked ()) ||
			(myTransform.name.Equals ("Bear_Polar_LowpolyBig") && Controller.IsBearBossUnlocked ()) ||
			(myTransform.name.Equals ("LIONBoss") && Controller.IsLionBossUnlocked ()) ||
			(myTransform.name.Equals ("CROCODILEBoss") && Controller.IsCrocBossUnlocked ()) ||
			
			(myTransform.name.Equals ("GreyClan") && Controller.IsEnemyClanKilled (1)) ||
			(myTransform.name.Equals ("MountainClan") && Controller.IsEnemyClanKilled (2)) ||
			(myTransform.name.Equals ("ShadowClan") && Controller.IsEnemyClanKilled (3)) ||
			(myTransform.name.Equals ("ShortHairClan") && Controller.IsEnemyClanKilled (4)))
		{
			HideMiniMapItem ();
			gameObject.SetActive (false);
		}
		
		InvokeRepeating ("CheckForRemoval", intervalValue, intervalValue);
		// Registration is delayed 0.2 s; Die unregisters, and Reset's CancelInvoke drops a
		// registration that is still pending.
		Invoke ("RegisterForVolumeEvents", 0.2f);
		
		// With the state still idle this disables the collider, makes the body kinematic, hides
		// the energy bar that was shown above and freezes the body until Provoked.
		EnableComponents (false);
	}
	
	void RegisterForVolumeEvents ()
	{
		GameController.SharedController().soundManager.AdjustVolume += HandleAdjustVolume;
	}
	
	void UnRegisterForVolumeEvents ()
	{
		GameController.SharedController().soundManager.AdjustVolume -= HandleAdjustVolume;
	}
	
	void HandleAdjustVolume (float volume)
	{
		if (deathSource)
		{
			deathSource.volume = volume;
		}
		
		if (attackSource)
		{
			attackSource.volume = volume;
		}
	}
	
	public void BecomeSafe ()
	{
		// Only running or attacking enemies calm down; the idle animation loop restarts and the
		// player stops looking at them.
		if (state == Constants.EnemyState.kEnemyRunning || state == Constants.EnemyState.kEnemyAttacking)
		{
			isSafe = true;
			state = Constants.EnemyState.kEnemyIdle;
			CancelInvoke ("DecreasePlayerHealth");
        	PlayIdleAnimation ();
			StopLooking ();
		}
	}
	
	/// <summary>
	/// Has no effect on a dead enemy and returns true only for the killing hit. Percent truncates:
	/// with max 80, health 24 is 30 and turns yellow, 8 is 10 and turns red, and a negative health
	/// also turns red.
	/// </summary>
	public bool ApplyDamage (int playerDamage)
	{
		bool killed = false;
		
		if (state != Constants.EnemyState.kEnemyDead)
		{
			health -= playerDamage;
			
			energyBar.SetValueCurrent (health);
			
			int percent = (int) (((float)health / maxHealth) * 100);
			
			if (health <= 0) // die
			{
				UpdateStats ();
				Die (true);
				killed = true;
			}
			
			if (percent <= 10)
			{
				FilledRendererUGUI r = energyBar.gameObject.GetComponent<EnergyBarToolkit.FilledRendererUGUI>();
				if (r.spriteBarColor != Color.red)
				{
					r.spriteBarColor = Color.red;
				}
			}
			else if (percent <= 30)
			{
				FilledRendererUGUI r = energyBar.gameObject.GetComponent<EnergyBarToolkit.FilledRendererUGUI>();
				if (r.spriteBarColor != Color.yellow)
				{
					r.spriteBarColor = Color.yellow;
				}
			}
		}
		
		return killed;
	}
	
	/// <summary>
	/// Does nothing and returns false unless the enemy is already dead.
	/// </summary>
	public bool Remove ()
	{
		if (state == Constants.EnemyState.kEnemyDead)
		{
			if (!isColliderTriggerEnemy)
			{
				GameController.SharedController().ReduceEnemies (gameObject.GetComponent<Enemy>());
			}
			
			gameObject.SetActive (false);
			return true;
		}
		
		return false;
	}
	
	public bool CanProvoke ()
	{
		if (state == Constants.EnemyState.kEnemyIdle) // alive and idle
		{
			// Trigger-controlled enemies can be provoked only when
			// canColliderTriggerEnemyBeAttacked is set.
			if (!isColliderTriggerEnemy || (isColliderTriggerEnemy && canColliderTriggerEnemyBeAttacked))
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsFree ()
	{
		if (state == Constants.EnemyState.kEnemyFree)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Repeated calls do nothing; the first call freezes the body.
	/// </summary>
	public void Stop ()
	{
		if (!shouldStop)
		{
			shouldStop = true;
			myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
		}
	}
	
	public void EnableComponents (bool enable)
	{
		// Calls made while running, attacking or dead are ignored.
		if (state == Constants.EnemyState.kEnemyIdle || state == Constants.EnemyState.kEnemyFree || state == Constants.EnemyState.kEnemeyChangingForcedDirection)
		{
			GetComponent<BoxCollider>().enabled = enable;
			
			myRigidbody.isKinematic = !enable;
			energyBar.gameObject.SetActive (enable);
			
			if (!enable)
			{
				myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
			}
		}
	}
	
	public bool IsSafe
	{
		get
		{
			return isSafe;
		}
		
		set
		{
			isSafe = value;
		}
	}
	
	public Constants.EnemyType Type
	{
		get
		{
			return type;
		}
	}
	
	public Constants.EnemyState State
	{
		get
		{
			return state;
		}
	}

	/// <summary>
	/// Reads the renderer cached in Reset, so it needs Reset to have run first.
	/// </summary>
	public bool IsVisible
	{
		get
		{
			return enemyRenderer.isVisible;
		}
	}
	
	public bool IsHealthZero
	{
		get
		{
			if (health <= 0)
			{
				return true;
			}
			
			return false;
		}
	}
}
