using System.Collections.Generic;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.factory
{
    /// <summary>
    /// Makes entity components by class name (welvalin.welvalin.game); only the names given to
    /// Init (the components data) can be made. Kept across scene loads.
    /// </summary>
    public class FactoryComponents : EG_Singleton<FactoryComponents>
    {
        private const string ComponentsNamespace = "welvalin.welvalin.game.";

        private readonly List<string> componentNames = new List<string>();

        protected override void Initialize(bool dontdestroy = false)
        {
            base.Initialize(true);
        }

        public void Init(List<string> names)
        {
            componentNames.Clear();
            for (int i = 0; i < names.Count; i++)
            {
                if (componentNames.Contains(names[i]))
                {
                    continue;
                }
                System.Type type = Helpers.FindType(ComponentsNamespace, names[i]);
                if (type == null || !typeof(BaseComponent).IsAssignableFrom(type) || type.IsAbstract)
                {
                    Debug.LogError("FactoryComponents: " + names[i] + " is not a component class");
                    continue;
                }
                componentNames.Add(names[i]);
            }
        }

        /// <summary>
        /// A new component each call, or null for a name the components data does not list.
        /// </summary>
        public BaseComponent GetCustomComponent(string name)
        {
            if (!componentNames.Contains(name))
            {
                Debug.LogError("FactoryComponents: unknown component " + name);
                return null;
            }
            return Helpers.CreateInstance<BaseComponent>(ComponentsNamespace, name);
        }
    }
}
