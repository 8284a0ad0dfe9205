/*
 * Turns on the first child and plays the AudioSource at random intervals for Duration seconds. It
 * only does this while the game is not over and the scene name starts with "level". It uses
 * wall-clock DateTime, so game time scaling has no effect.
 */
using Assets;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RandomActivation : MonoBehaviour
{
	public int MinTime;
	public int MaxTime;

	public int Duration;

	private DateTime nextActivation;

	private DateTime nextDeactivation;

	readonly System.Random random = new System.Random();

	private void Start()
	{
		NextActivation();
	}

	void NextActivation()
	{
		// Next excludes its upper bound, so MinTime 5 and MaxTime 10 give a delay of 5 to 9
		// seconds.
		nextActivation = DateTime.Now + TimeSpan.FromSeconds(random.Next(MinTime, MaxTime));
	}
	private void Update()
	{
		if (!GameStatus.Instance.IsGameOver && SceneManager.GetActiveScene().name.StartsWith("level", StringComparison.OrdinalIgnoreCase))
		{
			if (DateTime.Now > nextActivation)
			{
				gameObject.transform.GetChild(0).gameObject.SetActive(true);
				GetComponent<AudioSource>().Play();
				NextActivation();
				nextDeactivation = DateTime.Now + TimeSpan.FromSeconds(Duration);
			}

			// On the first Update, nextDeactivation is still its default value, so the child is
			// hidden and the audio stopped at once.
			if (DateTime.Now > nextDeactivation)
			{
				gameObject.transform.GetChild(0).gameObject.SetActive(false);
				GetComponent<AudioSource>().Stop();
				// Moves the next switch-off to Duration after the upcoming activation.
				nextDeactivation = this.nextActivation + TimeSpan.FromSeconds(Duration);
			}
		}
	}
}
