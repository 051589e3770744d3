/*
 * Keeps scene-configured references in a singleton: loading screens, map prefabs and collision
 * layer masks, plus a post-processing component found on demand. Initialize converts each
 * configured mask into a layer index and that layer's name, held in two parallel arrays that
 * GetLayerNumber and GetLayer scan by name, so those lookups need Initialize to have run first.
 * GetMapPrefab takes a one-based position, and GetImageName turns a controller button name into a
 * label image name.
 */
using System;
using UnityEngine;
using welvalin.welvalin.util;
using welvalin.welvalin.core;

public class InspectorStorage : EG_Singleton<InspectorStorage>
{
    [Header("Game config")] 
    [SerializeField]
    private LoadingScreen firstLoadingScreen;
    [SerializeField]
    private LoadingScreen regularLoadingScreen;
    [SerializeField]
    private LoadingScreen customLoadingScreen;
    /// <summary>
    /// Ordered by map position: position 1 is element 0.
    /// </summary>
    [SerializeField]
    private GameObject[] mapPrefabs;

    [Header("Collision masks")]
    [SerializeField]
    private LayerMask[] collisionsMasks;
    #region variables
    private MobilePostProcessing postProcessingEffects;
    private int[] collisionLayers;
    private string[] collisionLayerNames;
    #endregion

    #region properties
    public LoadingScreen GetFirstLoadingScreen { get { return firstLoadingScreen; } }
    public LoadingScreen GetLoadingScreen { get { return regularLoadingScreen; } }
    public LoadingScreen GetCustomLoadingScreen { get { return customLoadingScreen; } }
    #endregion

    #region methods

    /// <summary>
    /// Callers must pass 1 or more; with three prefabs, position 3 returns element 2, while
    /// position 4 or an empty array returns null.
    /// </summary>
    public GameObject GetMapPrefab(int position)
    {
        if(mapPrefabs.Length == 0 || position - 1 >= mapPrefabs.Length)
        {
            return null;
        }
        return mapPrefabs[position - 1];
    }

    /// <summary>
    /// Get the layer number that goes in LayerMask.NameToLayer()
    /// </summary>
    public int GetLayerNumber(string layerName)
    {
        int result = -1;
        // Compares names with ordinal, case-sensitive equality and has no break, so if two masks
        // share a layer name the last one wins; an unknown name leaves -1.
        for(int i = 0; i < collisionLayerNames.Length; ++i)
        {
            if (collisionLayerNames[i].Equals(layerName))
                result = collisionLayers[i];
        }
        return result;
    }

    /// <summary>
    /// Get the layer mask. Return an empty layer mask if layer is not in the inspector list
    /// </summary>
    public LayerMask GetLayer(string layerName)
    {
        LayerMask result = (LayerMask)0;
        // Rebuilds a mask from the stored layer index, e.g. layer 8 gives 1 << 8 = 256; with no
        // match the result stays 0, a mask selecting no layers.
        for (int i = 0; i < collisionLayerNames.Length; ++i)
        {
            if (collisionLayerNames[i].Equals(layerName))
                result = (1 << collisionLayers[i]);
        }
        return result;
    }
    #endregion

    #region implemented methods
    /// <summary>
    /// Ignores its dontdestroy argument and always passes true to the base before building the
    /// layer tables.
    /// </summary>
    protected override void Initialize(bool dontdestroy = false) {
        base.Initialize(true);
        BaseInit();
    }

    private void BaseInit()
    {
        // Collision masks
        collisionLayers = new int[collisionsMasks.Length];
        collisionLayerNames = new string[collisionsMasks.Length];
        for (int i = 0; i < collisionsMasks.Length; ++i)
        {
            // Takes the base-2 log of the mask bits and truncates it: a mask of 256 gives layer 8,
            // while a two-bit mask of 768 gives about 9.58, truncated to 9, the higher bit.
            collisionLayers[i] = (int)Mathf.Log(collisionsMasks[i].value, 2);
            // The name from the project's layer settings becomes the key that GetLayerNumber and
            // GetLayer match against.
            string name = LayerMask.LayerToName(collisionLayers[i]);
            collisionLayerNames[i] = name;
        }
    }

    public override void OnDestroy()
    {
        // Array.Clear resets every element to its default, emptying the serialized masks and the
        // name table before the base teardown.
        Array.Clear(collisionsMasks, 0, collisionsMasks.Length);
        Array.Clear(collisionLayerNames, 0, collisionLayerNames.Length);
        base.OnDestroy();
    }

    public void Restart()
    {
    }
    #endregion

    public void SetPostProcessEffects()
    {
        // FindObjectOfType returns the first active loaded instance or null; the result is cached
        // until this is called again.
        postProcessingEffects = FindObjectOfType<MobilePostProcessing>();
    }

    /// <summary>
    /// Returns null until SetPostProcessEffects has run.
    /// </summary>
    public MobilePostProcessing GetPostprocessingEffect {
        get {
            return postProcessingEffects;
        }
    }

    /// <summary>
    /// Matches name against each ButtonNames member's ToString form with ordinal, case-sensitive
    /// equality, so it must be non-null and spelled exactly like the member; any other string
    /// returns string.Empty.
    /// </summary>
    public string GetImageName(string name) {
        if(name.Equals(GameEnums.ButtonNames.Button_A.ToString()))
        {
            return Constants.ControllerLabelImages.Button_A;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_B.ToString()))
        {
            return Constants.ControllerLabelImages.Button_B;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_X.ToString()))
        {
            return Constants.ControllerLabelImages.Button_X;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_Y.ToString()))
        {
            return Constants.ControllerLabelImages.Button_Y;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_STICK_LEFT.ToString()))
        {
            return Constants.ControllerLabelImages.Button_STICK_LEFT;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_STICK_RIGHT.ToString()))
        {
            return Constants.ControllerLabelImages.Button_STICK_RIGHT;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_LEFT.ToString()))
        {
            return Constants.ControllerLabelImages.Button_LEFT;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_RIGHT.ToString()))
        {
            return Constants.ControllerLabelImages.Button_RIGHT;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_UP.ToString()))
        {
            return Constants.ControllerLabelImages.Button_UP;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_DOWN.ToString()))
        {
            return Constants.ControllerLabelImages.Button_DOWN;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_RT.ToString()))
        {
            return Constants.ControllerLabelImages.Button_RT;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_LT.ToString()))
        {
            return Constants.ControllerLabelImages.Button_LT;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_LB.ToString()))
        {
            return Constants.ControllerLabelImages.Button_LB;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_RB.ToString()))
        {
            return Constants.ControllerLabelImages.Button_RB;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_START.ToString()))
        {
            return Constants.ControllerLabelImages.Button_START;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_SELECT.ToString()))
        {
            return Constants.ControllerLabelImages.Button_SELECT;
        }
        if(name.Equals(GameEnums.ButtonNames.Button_DPAD.ToString()))
        {
            return Constants.ControllerLabelImages.Button_DPAD;
        }
        if (name.Equals(GameEnums.ButtonNames.Button_R3.ToString()))
        {
            return Constants.ControllerLabelImages.Button_R3;
        }
        if (name.Equals(GameEnums.ButtonNames.Button_L3.ToString()))
        {
            return Constants.ControllerLabelImages.Button_L3;
        }

        return string.Empty;
    }
}
