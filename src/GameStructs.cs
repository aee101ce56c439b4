/*
 * Plain data records: a saved position with scores and health, and one tutorial step's message.
 */
using UnityEngine;

public struct SavedData
{
	public Vector3 position;
	public int myScore;
	public int health;
	public int opponentScore;
}

public struct TutorialEventStruct
{
	public string message;
	public string buttonText;
	public Tutorial.EventEnum eventEnum;
}
