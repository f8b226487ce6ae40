/*
 * Keeps a respawn point and moves the player there on Respawn.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	public Vector3 respawnPoint;

	public void SetRespawnPoint(Vector3 point)
	{
		respawnPoint = point;
	}

	public void Respawn()
	{
		transform.position = respawnPoint;
	}
}
