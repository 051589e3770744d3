// Stand-in for Pixeye's Foldout attribute: groups serialized fields under a heading in Unity's inspector.
using System;

namespace Pixeye.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FoldoutAttribute : Attribute
    {
        private readonly string name;
        private readonly bool foldEverything;

        public FoldoutAttribute(string name, bool foldEverything = false)
        {
            this.name = name;
            this.foldEverything = foldEverything;
        }
    }
}
