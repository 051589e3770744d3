/*
 * Checks that DataDDBB.BaseInit parses the game's data files without logging an error or
 * exception. It then spot-checks the values it built: the first hero's group, weapon, attributes
 * and components, the machine gun's stats and ammo pack, and the slow-down modifier.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using Xunit;

namespace Game.Tests
{
    public class GameDataTests
    {
        [Fact]
        public void ParsingBuildsCharactersWeaponsAndAmmoWithTheValuesOfTheDataFiles()
        {
            TestCore.Build();
            DataDDBB data = DataDDBB.GetInstance();
            List<string> errors = new List<string>();
            // Only Error and Exception logs count; warnings and plain logs from the parse are let
            // through.
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
            Application.logMessageReceived += onLog;
            data.BaseInit();
            // logMessageReceived is a static event, so the handler is removed as soon as the parse
            // ends; left in place, it would keep collecting logs from later code and tests.
            Application.logMessageReceived -= onLog;
            Assert.Empty(errors);

            EntityData hero = data.GetCharacterData("Character1");
            Assert.Equal(GameEnums.GroupTypes.Players, hero.GetGroupType);
            Assert.Equal("MachineGun", hero.GetWeapon(0));
            Assert.Equal(100f, hero.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.HealthAttr));
            Assert.Equal(5f, hero.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.MovementSpeedAttr));
            Assert.Contains("RollComponent", hero.GetComponentNames);

            BaseWeapon gun = data.GetWeaponData("MachineGun");
            Assert.IsType<MachinegunWeapon>(gun);
            Assert.Equal(0.1f, gun.WeaponStats.AttackRate);
            Assert.Equal(30, gun.WeaponStats.MaxBullets);
            Assert.Equal(100, gun.UpdateCost);
            AmmoPack bullets = gun.AmmoPacks[0];
            // The weapon holds its own pack object, not the shared entry from the packs data, so
            // changing one leaves the other as it was.
            Assert.NotSame(data.GetPacksData.First(p => p.NameId == "MachineGun"), bullets);
            Assert.Equal("MachineGun", bullets.NameId);
            Assert.Equal(-10, bullets.Data.Damage);
            Assert.Equal(30f, bullets.Data.Speed);
            // Bullets hit only what is on the Enemy and Collidables layers; the stored value
            // equals the mask built from those two layer names.
            Assert.Equal(LayerMask.GetMask("Enemy", "Collidables"), (int)bullets.Data.LayerMaskValue);

            ModifierData slowDown = data.GetPacksData.First(p => p.NameId == "SlowDown").Data.Modifier.GetData;
            Assert.Equal(GameEnums.AttributeFormulas.Percentage, slowDown.Formula);
            Assert.Equal(GameEnums.AttributeType.MovementSpeedAttr, slowDown.AttrType);
            Assert.Equal(-50f, slowDown.Value);
            Assert.Equal(3, slowDown.TimeActive);
        }
    }
}
