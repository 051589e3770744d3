/*
 * Loading screen subclass that adds nothing to LoadingScreen's behaviour.
 */
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace welvalin.welvalin.core {
	public class CustomLoadingScreen : LoadingScreen {
		

	}
}
