/*
 * Keeps a pool of enemies and spawns them around the player on a timer. Init sums the per-type
 * caps into maxEnemies and creates enemyList. Outside battle mode, it then makes inactive copies
 * of each prefab, places a first batch and schedules PlaceRegularEnemies. Each batch picks
 * offsets, and AddEnemy takes a free pooled enemy of a randomly chosen type, anchors it to the
 * player or a distant family member, and activates it. ReduceEnemies lowers the live count and
 * resets pooled enemies or destroys extra ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyGenerator : MonoBehaviour 
{
	public Transform enemyPool;
	/// <summary>
	/// GenerateEnemies reads prefabs by index, so slots 0 to 8 must follow the order goat, snake,
	/// wolf, lion, bear, rabbit, eagle, fish, croc.
	/// </summary>
	public Enemy[] enemies;

	/// <summary>
	/// Base spawn distance from the anchor, widened or narrowed by GetAddValue.
	/// </summary>
	public float placementDifference;

	public int maxGoat;
	public int maxSnake;
	public int maxWolf;
	public int maxLion;
	public int maxBear;
	public int maxRabbit;
	public int maxEagle;
	public int maxFish;
	public int maxCroc;

	/// <summary>
	/// maxEnemies is the sum of the nine caps; totalEnemies counts enemies currently placed against
	/// it.
	/// </summary>
	int maxEnemies;
	int totalEnemies;
	private Constants.EnemyType enemyArea;

	/// <summary>
	/// While either counter is positive on land, GetEnemyTypeToAdd always returns that type, with
	/// eagle taking precedence.
	/// </summary>
	int eagleAreaCounter;
	int snakeAreaCounter;

	private bool isOnWater;

	private List<Enemy> enemyList;

	void Start () 
	{
	}
	
	void OnDestroy ()
	{
		// Cancels the repeating PlaceRegularEnemies call so it does not keep firing.
		StopGeneration ();
	}

	void GenerateAllEnemies()
	{
		GenerateEnemies (0, maxGoat);
		GenerateEnemies (1, maxSnake);
		GenerateEnemies (2, maxWolf);
		GenerateEnemies (3, maxLion);
		GenerateEnemies (4, maxBear);
		GenerateEnemies (5, maxRabbit);
		GenerateEnemies (6, maxEagle);
		GenerateEnemies (7, maxFish);
		GenerateEnemies (8, maxCroc);

	}
	/// <summary>
	/// A null prefab slot is skipped. Each copy is reset, disabled, deactivated and parented under
	/// enemyPool, and enemyList must already exist, which Init ensures.
	/// </summary>
	void GenerateEnemies(int index, int maxCount)
	{
		if (enemies [index] != null) 
		{
			for (int i = 0; i < maxCount; i++) 
			{
				Enemy enemy = Instantiate (enemies [index]);

				enemy.Reset ();
				enemy.EnableComponents (false);
				enemy.gameObject.SetActive (false);
				enemyList.Add (enemy);
				enemy.transform.parent  = enemyPool;
			}
		}

	}

	/// <summary>
	/// Takes the first free pooled enemy of the chosen type. If none is free, it asks for a type
	/// different from the last one. It gives up with null when the chooser returns kEnemyNone or
	/// after four passes.
	/// </summary>
	private Enemy GetEnemyToAdd()
	{
		Enemy enemy = null;
		Constants.EnemyType newType = GetEnemyTypeToAdd (Constants.EnemyType.kEnemyNone);
		bool shouldContinue = true;
		int counter = 0;

		do
		{
			for (int i = 0; i < enemyList.Count; i++) 
			{
				if( enemyList[i].IsFree() && enemyList[i].Type==newType)
				{
					enemy = enemyList[i];
					break;
				}

			}

			if(enemy!=null)
			{
				shouldContinue = false;
			}

			else 
			{
				newType =  GetEnemyTypeToAdd(newType);
				if(newType == Constants.EnemyType.kEnemyNone)
				{
					enemy=null;
					shouldContinue=false;
				}
			}

			counter++;
			if(counter > 3)
			{
				enemy =null;
				break;
			}

		}while(shouldContinue);

		return enemy;
	}

	/// <summary>
	/// On land, an active eagle or snake area overrides the roll, even if oldType is that same
	/// type. Otherwise it re-rolls until the type differs from oldType, returning kEnemyNone after
	/// four tries.
	/// </summary>
	private Constants.EnemyType GetEnemyTypeToAdd(Constants.EnemyType oldType)
	{
		Constants.EnemyType newType = Constants.EnemyType.kEnemyNone;

		if (!isOnWater) 
		{
			if (eagleAreaCounter > 0)
			{
				return Constants.EnemyType.kEnemyEagle;
			}

			if (snakeAreaCounter > 0) 
			{
				return Constants.EnemyType.kEnemySnake;
			}
		}

		int count = 0;

		int random;

		do
		{
			// The integer Random.Range excludes its upper bound, so this gives 1..maxEnemies. With
			// maxEnemies 40, only rabbit, snake, eagle and fish can come up.
			random = Random.Range(0,maxEnemies) +1;

			// The default covers rolls above 65. Shared bounds go to the earlier band, so 10 gives
			// rabbit and 20 gives snake.
			newType=Constants.EnemyType.kEnemyRabbit;
			if(random <= 10 )
			{
				newType= Constants.EnemyType.kEnemyRabbit;
			}
			else if(random <= 20 && random >= 10)
			{
				newType= Constants.EnemyType.kEnemySnake;
			}
			else if(random <= 30 && random >= 20)
			{
				newType= Constants.EnemyType.kEnemyEagle;
			}
			else if(random <= 40 && random >= 30)
			{
				newType= Constants.EnemyType.kEnemyFish;
			}
			else if(random <= 50 && random >= 40)
			{
				newType=Constants.EnemyType.kEnemyCroc;
			}
			else if(random <= 55 && random >= 50)
			{
				newType= Constants.EnemyType.kEnemyGoat;
			}
			else if(random <= 60 && random >= 55)
			{
				newType=Constants.EnemyType.kEnemyBear;
			}
			else if(random <= 65 && random >= 60)
			{
				newType=Constants.EnemyType.kEnemyWolf;
			}

			count++;
			if(count > 3)
			{
				newType =Constants.EnemyType.kEnemyNone;
				break;
			}
			
		}
		while(newType == oldType);
		return newType;
	}

	void PlaceRegularEnemies()
	{
		PlaceEnemies (false);
	}
	/// <summary>
	/// The batch size is 3 to 5 when no size is given and more than 5 slots remain, 1 when 5 or
	/// fewer remain, and otherwise maxEnemiesToPlace. With a cap of 20 and 12 placed, 8 remain, so
	/// the batch is 3 to 5.
	/// </summary>
	void PlaceEnemies( bool areInitialOnes, int maxEnemiesToPlace = -1)
	{
		CalculateMaxEnemies ();

		if (totalEnemies < maxEnemies) 
		{
			Vector3 [] differences;
			Vector2 []addedValues;

			int totalTempEnemies =0;
			int remainingEnemies = maxEnemies - totalEnemies;

			if( maxEnemiesToPlace == -1 && remainingEnemies > 5 )
			{
				totalTempEnemies = Random.Range(2, 5)+1 ;
			}
			else if(remainingEnemies<=5)
			{
				totalTempEnemies=1;
			}
			else 
			{
				totalTempEnemies = maxEnemiesToPlace;
			}
			
			differences = new Vector3[totalTempEnemies];
			addedValues= new Vector2[totalTempEnemies];
			
			// Slots 0 to 2 sit straight back, left and right. Slots 3 and 4 add a random x/z
			// shift, with the signs flipped for the left one.
			int counter=0;
			
			//Back
			differences[0]=Vector3.back;
			addedValues[0] = Vector2.zero;
			
			if(totalTempEnemies>1)
			{
				//Left
				differences[1]= Vector3.left;
				addedValues[1] = Vector2.zero;
			}
			if(totalTempEnemies>2)
			{
				//Right
				differences[2]= Vector3.right;
				addedValues[2] = Vector2.zero;
			}
			if(totalTempEnemies>3)
			{
				//Right
				differences[3]= Vector3.right;
				
				Vector2 newVector = GetXAndZRandomAddValues(areInitialOnes);
				addedValues[3] = new Vector2(newVector.x, -newVector.y);
			}
			if(totalTempEnemies>4)
			{
				//Left
				differences[4]= Vector3.left;
				
				Vector2 newVector = GetXAndZRandomAddValues(areInitialOnes);
				addedValues[4] = new Vector2(-newVector.x, -newVector.y);
			}
			
			counter=0;
			
			for (counter = 0; counter < totalTempEnemies; counter++)
			{
				// In battle mode the enemy for each slot is taken from enemyList by slot index
				// rather than looked up by type.
				if(Controller.GetGameType ()==Constants.GameType.kGameTypeBattles)
				{
					AddEnemy(differences[counter], areInitialOnes, addedValues[counter], enemyList[counter]);
				}
				else 
				{
					AddEnemy(differences[counter], areInitialOnes, addedValues[counter], null);
				}
			}
			// The whole batch is counted here; AddEnemy subtracts one for each enemy it could not
			// place.
			totalEnemies+=totalTempEnemies;
		}
	}

	/// <summary>
	/// Regular spawns use placementDifference plus 5 to 19. Initial spawns subtract another 5 to
	/// 19, so with 50 they land between 36 and 64.
	/// </summary>
	float GetAddValue( bool areInitialOnes)
	{
		float addValue = placementDifference;

		addValue+= Random.Range(5, 20);

		if(areInitialOnes)
		{
			addValue-= Random.Range(5, 20);
		}
		return addValue;
	}

	/// <summary>
	/// Each axis starts at 15 to 34. For initial spawns, 15 to 24 is subtracted, giving -9 to 19.
	/// </summary>
	Vector2 GetXAndZRandomAddValues(bool areInitialOnes)
	{
		int xAdd = Random.Range(15, 35);
		int zAdd = Random.Range(15, 35);

		if(areInitialOnes)
		{
			xAdd -= Random.Range(15, 25);
			zAdd -= Random.Range(15, 25);
		}

		return new Vector2(xAdd, zAdd);
	}

	/// <summary>
	/// When a null enemy is passed, one is pulled from the pool by type.
	/// </summary>
	void AddEnemy(Vector3 dir, bool areInitialOnes, Vector2 addVector, Enemy enemy)
	{
		if (enemy == null)
		{
			enemy = GetEnemyToAdd();
		}

		if(enemy!=null)
		{
			FamilyMember mate = null;

			// A mate becomes the anchor only when it is more than 75 units from the player. Using
			// it clears CanAttackMate; a nearer mate is dropped and the player is used instead.
			if(GameController.SharedController().CanAttackMate && enemy.canAttack)
			{
				mate = GetMateToAttack();
				if( mate!=null )
				{
					float distance =  Vector3.Distance( GameController.SharedController().player.transform.position, mate.transform.position);
					if(distance>75)
					{
						GameController.SharedController().CanAttackMate=false;
					}
					else 
					{
						mate = null;
					}
				}
			}

			Vector3 randomPosition = Vector3.zero;

			if (mate == null) 
			{
				randomPosition = GameController.SharedController ().player.transform.TransformPoint (dir * GetAddValue (areInitialOnes));
			} 
			else 
			{
				randomPosition = mate.transform.TransformPoint (dir * GetAddValue (areInitialOnes));

				GameController.SharedController().ShowMateAttackText();
			}

			// These offsets are added in world space after TransformPoint, so they ignore the
			// anchor's rotation.
			randomPosition.x += addVector.x;
			randomPosition.z += addVector.y;
			// The enemy starts high above the ground.
			randomPosition.y = 200;
			
			enemy.transform.position = randomPosition;
			enemy.gameObject.SetActive (true);
			enemy.Init (mate);

			// A mate target links the enemy and the mate through Provoked and RegisterDelegate.
			if(mate!=null)
			{
				enemy.Provoked(false);
				mate.RegisterDelegate();
			}

		}
		else
		{
			totalEnemies--; // not placed: not in the count that PlaceEnemies adds
		}
	}

	/// <summary>
	/// Returns the first family member whose CanBeAttacked is true, or null.
	/// </summary>
	FamilyMember GetMateToAttack()
	{
		FamilyMember member = null;


		for (int i = 0; i < GameController.SharedController().player.familyMembers.Length; i++) 
		{
			FamilyMember testMember = GameController.SharedController().player.familyMembers[i];
			if(testMember.CanBeAttacked())
			{
				member = testMember;
				break;
			}
		}
		return member;
	}

	/// <summary>
	/// Places one enemy 30 units along dir from the player, with no mate target, and leaves
	/// totalEnemies unchanged.
	/// </summary>
	void AddColliderDefinedEnemy (Vector3 dir, Enemy enemy)
	{
		if(enemy==null)
		{
			enemy = GetEnemyToAdd();
		}
		if(enemy!=null)
		{
			Vector3 randomPosition = GameController.SharedController().player.transform.TransformPoint(dir * 30);

			randomPosition.y = 200;

			enemy.transform.position = randomPosition;
			enemy.gameObject.SetActive (true);
			enemy.Init (null);
		}
	}

	void AddSpecialEnemy (Constants.ExtraType extra, int extraCount, Constants.EnemyType parentType) 
	{
		int specialEnemy = 0;
		Enemy enemy = null;
		bool extraEnemy = false;
		// A roll of 0 to 14 picks a side: 0 to 4 behind, 5 to 9 left, 10 to 14 right. The four
		// directions then fan out sideways by 0.04, with the fourth at 1.5 times that.
		int dir = Random.Range (0, 15);
		Vector3 d0 = Vector3.zero;
		Vector3 d1 = Vector3.zero;
		Vector3 d2 = Vector3.zero;
		Vector3 d3 = Vector3.zero;
		float factor = 0.04f;


		if (dir <= 4) {
			d0 = new Vector3 (-factor, 0, -1);
			d1 = new Vector3 (0, 0, -1);
			d2 = new Vector3 (+factor, 0, -1);
			d3 = new Vector3 (+factor * 1.5f, 0, -1);
		} else if (dir <= 9) {
			d0 = new Vector3 (-1, 0, -factor);
			d1 = new Vector3 (-1, 0, 0);
			d2 = new Vector3 (-1, 0, +factor);
			d3 = new Vector3 (-1, 0, +factor * 1.5f);
		} else if (dir <= 14) {
			d0 = new Vector3 (+1, 0, -factor);
			d1 = new Vector3 (+1, 0, 0);
			d2 = new Vector3 (+1, 0, +factor);
			d3 = new Vector3 (+1, 0, +factor * 1.5f);
		} 


		// The group spawns 30 units beyond a regular spawn distance. All four points share one
		// random x/z shift, so they stay in formation.
		float addValue = GetAddValue (false);
		addValue += 30;
		Vector2 addVector = GetXAndZRandomAddValues (false);

		Vector3 pos0 = GameController.SharedController ().player.transform.TransformPoint (d0 * addValue);
		Vector3 pos1 = GameController.SharedController ().player.transform.TransformPoint (d1 * addValue);
		Vector3 pos2 = GameController.SharedController ().player.transform.TransformPoint (d2 * addValue);
		Vector3 pos3 = GameController.SharedController ().player.transform.TransformPoint (d3 * addValue);

		pos0.x += addVector.x;
		pos0.z += addVector.y;

		pos1.x += addVector.x;
		pos1.z += addVector.y;

		pos2.x += addVector.x;
		pos2.z += addVector.y;

		pos3.x += addVector.x;
		pos3.z += addVector.y;

		AddSpecialEnemy (enemies[specialEnemy], pos0);
		AddSpecialEnemy (enemy, pos1);
		AddSpecialEnemy (enemies[specialEnemy], pos2);

		if (extraEnemy) {
			AddSpecialEnemy (enemies[specialEnemy], pos3);
		}
	}



	/// <summary>
	/// Makes a fresh instance instead of using the pool. Adding it to enemyList lets ReduceEnemies
	/// find it and destroy it later.
	/// </summary>
	void AddSpecialEnemy (Enemy prefab, Vector3 pos) 
	{
		Enemy enemy = Instantiate (prefab);

		enemy.Reset ();

		enemy.transform.position = pos;
		enemy.gameObject.SetActive (true);

		enemyList.Add (enemy);
		enemy.transform.parent  = enemyPool;

		enemy.Init (null);
	}



	void CalculateMaxEnemies()
	{
		maxEnemies = maxBear + maxCroc + maxEagle + maxFish + maxGoat + maxLion + maxRabbit + maxSnake + maxWolf;
	}


	public void Init(Constants.ExtraType extra, int extraCount, Constants.EnemyType parentType) 
	{
		// Reparents enemyPool to the parent of this object's root.
		enemyPool.parent = this.transform.root.parent;
		CalculateMaxEnemies ();
		totalEnemies = 0;
		// The list is created before GenerateAllEnemies fills it. Battle mode skips generation and
		// the timer.
		enemyList = new List<Enemy>();

		if (Controller.GetGameType () != Constants.GameType.kGameTypeBattles) 
		{
			GenerateAllEnemies ();
			PlaceEnemies (true);
			SetEnemyPlacementForLand();
		}
	}

	public void SetEnemyPlacementForWater()
	{
		isOnWater= true;
		SetEnemyPlacementInterval(3.0f);
	}
	public void SetEnemyPlacementForLand()
	{
		isOnWater=false;
		SetEnemyPlacementInterval(6.0f);
	}
	void SetEnemyPlacementInterval(float time)
	{
		// Cancelling first stops land and water switches from stacking two repeats. The first call
		// comes after one full interval.
		CancelInvoke ("PlaceRegularEnemies"); 
		InvokeRepeating ("PlaceRegularEnemies", time, time);
	}

	/// <summary>
	/// Every enemy lowers the live count. Regular enemies are reset and stay in the pool, while
	/// extra enemies are removed and destroyed only if listed.
	/// </summary>
	public void ReduceEnemies(Enemy enemy)
	{
		totalEnemies--;

		if (enemy.extra == Constants.ExtraType.kExtraNone) 
		{
			enemy.Reset();
		}
		else 
		{
			// Extra enemies
			if(enemyList.Contains(enemy))
			{
				enemyList.Remove(enemy);
				Destroy(enemy);
			}
		}
	}

	public void StopGeneration()
	{
		// With no argument, this cancels every pending Invoke on this component.
		CancelInvoke ();
	}

	public void IncrementSnakeArea()
	{
		snakeAreaCounter +=1;
	}

	public void DecrementSnakeArea()
	{
		snakeAreaCounter -=1;
	}

	public void IncrementEagleArea()
	{
		eagleAreaCounter +=1;
	}

	public void DecrementEagleArea()
	{
		eagleAreaCounter -=1;
	}

}
