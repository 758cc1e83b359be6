/*
 * Shows this task object and sends its text to the GameController.
 */
using UnityEngine;

public class Task : MonoBehaviour {

	public string taskText;

	public void Activate () {
		gameObject.SetActive (true);
		GameController.SharedController ().ShowTaskText (taskText);
	}
}
