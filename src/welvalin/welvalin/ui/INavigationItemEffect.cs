/*
 * Contract for navigation item effects: id, init, active or disabled effect with optional
 * completion callback, and pivot position.
 */
using System;
using UnityEngine;

namespace welvalin.welvalin.ui
{
	using UnityEngine;

	public interface INavigationItemEffect
	{
		int GetId { get; }

        void Init();
        
        void DoItemEffect(Action OnCompleteAnimation = null);

		void DoDisableEffect(Action OnCompleteAnimation = null);

		Vector3 GetPivotPosition();
	}
}
