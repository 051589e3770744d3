// Stand-in for NGUI's DoNotObfuscateNGUI attribute: a marker with no effect.
using System;

[AttributeUsage(AttributeTargets.All)]
public class DoNotObfuscateNGUI : Attribute
{
}
