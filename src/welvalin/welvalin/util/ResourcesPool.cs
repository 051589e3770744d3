/*
 * A persistent singleton that indexes a serialized list of UISprite by name when it is first
 * initialized, and returns a sprite by name on request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace welvalin.welvalin.util
{
    public class ResourcesPool : EG_Singleton<ResourcesPool>
    {
        [SerializeField]
        List<UISprite> sprites = null;

        protected Dictionary<string, UISprite> spritesByName = new Dictionary<string, UISprite>();

        protected override void Initialize(bool dontdestroy)
        {
            // Passes true whatever the caller asked, so the pool survives scene loads.
            base.Initialize(true);

            for(int i = 0;  i < sprites.Count; ++i)
            {
                // Null slots are skipped. Two sprites with the same name make Add throw
                // ArgumentException.
                if(sprites[i] != null)
                    spritesByName.Add(sprites[i].name, sprites[i]);
            }
        }

        public UISprite GetSprite(string aName)
        {
            UISprite res = null;
            // A missing name logs a warning and returns null instead of throwing.
            if (spritesByName.TryGetValue(aName, out res))
                return res;

            Debug.LogWarning("Sprite " + aName + " not found. Assign it to ResourcesPool");
            return null;
        }
    }
}
