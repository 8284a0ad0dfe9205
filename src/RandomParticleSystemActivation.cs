/*
 * Enables particle emission at random wall-clock intervals of MinTime to MaxTime−1 seconds.
 * Emission runs for Duration seconds each time, and only while the game is not over.
 */
using Assets;
using System;
using UnityEngine;

public class RandomParticleSystemActivation : MonoBehaviour
{
	public int MinTime;
	public int MaxTime;

	public float Duration;

	private DateTime nextActivation;

	private DateTime nextDeactivation;

	readonly System.Random random = new System.Random();

	private void Start()
	{
		NextActivation();
	}

	void NextActivation()
	{
		nextActivation = DateTime.Now + TimeSpan.FromSeconds(random.Next(MinTime, MaxTime));
	}
	private void Update()
	{
		if (!GameStatus.Instance.IsGameOver)
		{
			if (DateTime.Now > nextActivation)
			{
				// Setting enabled on the emission module applies it to the particle system.
				var emission = GetComponent<ParticleSystem>().emission;
				emission.enabled = true;

				NextActivation();
				nextDeactivation = DateTime.Now + TimeSpan.FromSeconds(Duration);
			}

			if (DateTime.Now > nextDeactivation)
			{
				var emission = GetComponent<ParticleSystem>().emission;
				emission.enabled = false;

				// Keeps this check from firing again until Duration after the next activation.
				nextDeactivation = this.nextActivation + TimeSpan.FromSeconds(Duration);
			}
		}
	}
}
