/*
 * Restarts the current base-layer animation at a random normalized time, so identical objects
 * animate out of step.
 */
using System;
using UnityEngine;

public class RandomAnimationLoopStart : MonoBehaviour
{
	private void Start()
	{
		Animator animator = GetComponent<Animator>();
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		animator.Play(info.fullPathHash, -1, UnityEngine.Random.Range(0F, 1F));
	}
}
