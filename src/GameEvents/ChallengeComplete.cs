/*
 * Wraps one Challenge.InProgress reference, which stays null until it is assigned.
 */
using UnityEngine;

namespace GameEvents
{
	public class ChallengeComplete
	{
		public Challenge.InProgress ChallengeInfo;
	}
}
