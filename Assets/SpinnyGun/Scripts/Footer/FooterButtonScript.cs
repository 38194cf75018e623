/*
 * Holds a footer button's position, which FooterButtonManager uses to index its animators.
 */
using System;
using UnityEngine;

public class FooterButtonScript : MonoBehaviour
{
	public Action<int> onAnimatorSelected;
	public int index;

	public void OnAnimatorSelected()
	{
	}
}
