using UnityEngine;

/// <summary>
/// The player's health, full at Start.
/// </summary>
public class PlayerHealthSystem : MonoBehaviour
{
	public float maxHealth = 100f;

	[HideInInspector]
	public float health;

	void Start ()
	{
		health = maxHealth;
	}

	/// <summary>
	/// Negative values damage and positive heal; the result is clamped to 0..maxHealth.
	/// </summary>
	public void AlterHealth (float healthPoints)
	{
		health = Mathf.Min (Mathf.Max (health + healthPoints, 0f), maxHealth);
	}
}
