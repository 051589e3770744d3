/*
 * Serializable record of an entity's group, behaviour, names, weapon slots, ids, attributes and
 * component names. Init fills a default-constructed instance in place, the copy constructor (used
 * by Clone) builds a separate copy, and Destroy releases the attributes and clears the component
 * list. The getters hand out the live arrays and list, so a caller writing through Weapons,
 * SecondaryWeapons or GetComponentNames changes this instance.
 */
using welvalin.welvalin.data;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EntityData
{
	/// <summary>
	/// Holds the Max member until Init or the copy constructor sets it.
	/// </summary>
	[SerializeField] private GameEnums.GroupTypes groupType = GameEnums.GroupTypes.Max;
	[SerializeField] private string currentBehaviour = string.Empty;
	[SerializeField] private string nameId = string.Empty;
	[SerializeField] private string className = string.Empty;
	[SerializeField] private string prefabName = string.Empty;
	[SerializeField] private string portraitName = string.Empty;
	/// <summary>
	/// Both arrays start with Constants.MaxWeapons null slots. Init copies into them instead of
	/// replacing them, so an input longer than that throws IndexOutOfRangeException.
	/// </summary>
	[SerializeField] private string[] weapons = new string[Constants.MaxWeapons];
	[SerializeField] private string[] secondaryWeapon = new string[Constants.MaxWeapons];
	[SerializeField] private uint classId;
	[SerializeField] private uint uniqueId;
	[SerializeField] private int gamepadId;
	[SerializeField] private string detectionComponentName = string.Empty;
	[SerializeField] private AttributesAndModifiersController attributes = new AttributesAndModifiersController();
	[SerializeField] private List<string> componentNames = new List<string>();

	public GameEnums.GroupTypes GetGroupType { get { return groupType; } }

	public EntityData() { }

	/// <summary>
	/// Copy constructor. weapons, secondaryWeapon, attributes and componentNames get their own
	/// copies, so the copy shares none of those with the source.
	/// </summary>
	public EntityData(EntityData data)
	{
		groupType = data.groupType;
		currentBehaviour = data.currentBehaviour;
		nameId = data.nameId;
		className = data.className;
		prefabName = data.prefabName;
		portraitName = data.portraitName;
		// Cloning the array gives a new array holding the same immutable strings, so later slot
		// writes on either object don't affect the other.
		secondaryWeapon = (string[])data.secondaryWeapon.Clone();
		classId = data.classId;
		uniqueId = data.uniqueId;
		gamepadId = data.gamepadId;
		detectionComponentName = data.detectionComponentName;

		// This round trip yields a new array as long as the source's, which need not be
		// MaxWeapons.
		List<string> weaponList = new List<string>();
		for (int i = 0; i < data.weapons.Length; ++i)
		{
			weaponList.Add(data.weapons[i]);
		}
		weapons = new string[weaponList.Count];
		for (int i = 0; i < weaponList.Count; ++i)
		{
			weapons[i] = weaponList[i];
		}
		attributes = data.attributes.Clone();

		List<string> compList = new List<string>();
		for (int i = 0; i < data.componentNames.Count; ++i)
		{
			compList.Add(data.componentNames[i]);
		}
		componentNames = new List<string>(compList);
	}

	public EntityData Clone()
	{
		return new EntityData(this);
	}

	public void Init(GameEnums.GroupTypes grouptype, string behaviour, string name,
					string prefabname, string nameId, string portraitName,
					string detectionComponentName, uint classId, string[] weapons, string[] secondaryWeapon,
					List<BaseAttribute> attributes, List<string> components)
	{
		this.groupType = grouptype;
		this.currentBehaviour = behaviour;
		this.className = name;
		this.prefabName = prefabname;
		this.nameId = nameId;
		this.portraitName = portraitName;
		this.detectionComponentName = detectionComponentName;
		this.classId = classId;

		// Slots past the input's length keep their old values. For example, a one-element array on
		// a fresh instance fills slot 0 and leaves slots 1 and 2 null.
		for (int i = 0; i < weapons.Length; ++i)
		{
			this.weapons[i] = weapons[i];
		}

		for (int i = 0; i < secondaryWeapon.Length; ++i)
		{
			this.secondaryWeapon[i] = secondaryWeapon[i];
		}
		// The caller's list is first copied into a new list, so changes the caller later makes to
		// its own list don't reach the argument handed over here.
		this.attributes.AddAttributes(new List<BaseAttribute>(attributes));
		List<string> compList = new List<string>();
		for (int i = 0; i < components.Count; ++i)
		{
			compList.Add(components[i]);
		}
		// componentNames is replaced, so a list taken earlier from GetComponentNames no longer
		// reflects this instance.
		componentNames = new List<string>(compList);
	}

	public void Destroy()
	{
		// SetAttributes can store null, hence the check.
		if (attributes != null)
		{
			attributes.Destroy();
		}

		// Clear empties the existing list object, so any reference taken from GetComponentNames
		// sees it empty too.
		componentNames.Clear();
	}

	public void AddWeapon(string weaponName)
	{
		// Always overwrites slot 1 and leaves slots 0 and 2 as they are. A weapons array shorter
		// than two, possible after copying a shorter source, makes this throw.
		weapons[1] = weaponName;
	}

	public void SetUniqueId(uint id)
	{
		uniqueId = id;
	}

	public void SetBehaviour(string behaviour)
	{
		currentBehaviour = behaviour;
	}

	public void SetControllerId(int id)
	{
		gamepadId = id;
	}

	/// <summary>
	/// No bounds check is made: weaponId must be within the array's length, or
	/// IndexOutOfRangeException is thrown.
	/// </summary>
	public string GetSecondaryWeapon(int weaponId) { return secondaryWeapon[weaponId]; }
	public string GetWeapon(int weaponId) { return weapons[weaponId]; }

	public string[] Weapons { get { return weapons; } }
	public string[] SecondaryWeapons { get { return secondaryWeapon; } }
	public string GetCurrentBehaviour { get { return currentBehaviour; } }
	public string GetClassName { get { return className; } }
	public string GetPrefabName { get { return prefabName; } }
	public string GetNameId { get { return nameId; } }
	public string GetPortraitName { get { return portraitName; } }
	public uint GetClassId { get { return classId; } }
	public uint GetUniqueId { get { return uniqueId; } }
	public int GetGamepadId { get { return gamepadId; } }
	public string GetDetectionName { get { return detectionComponentName; } }
	public AttributesAndModifiersController GetAttributesController { get { return attributes; } }
	public List<string> GetComponentNames { get { return componentNames; } }

	public void SetAttributes(AttributesAndModifiersController controller)
	{
		// Stores the controller by reference, so this entity and the caller share it, and Destroy
		// then acts on that shared object.
		attributes = controller;
	}
}
