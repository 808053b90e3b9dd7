/*
 * Declares no members, so only its type conveys anything to a receiver.
 */
using UnityEngine;

namespace GameEvents {
	public class ChallengesEvaluated {
	}
}
