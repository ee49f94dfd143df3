/*
 * Tests the inventory, item use and the ametis shops on a fresh floor through xUnit. Each test
 * enters a game in the constructor, puts items in the inventory with Take, then drives play with
 * Do commands such as drag, key, press, click and rclick. Afterwards it checks the slots, the
 * items lying on the ground and player values. Slots are numbered from 1 in Slot and in the drag
 * commands, while the image array behind them is indexed from 0.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Items on a real floor: the player starts at (9,7) in the open 3 x 3 of (8..10, 6..8).</summary>
    public class ItemTests : World
    {
        PlayManager pm;
        public ItemTests() { pm = EnterGame(false); }

        Image[] Slots => Field<Image[]>(pm, "invenItemImage");
        /// <summary>
        /// Gives null for an inactive slot or one without a sprite, so an emptied slot reads null
        /// whichever of the two the game changes.
        /// </summary>
        string Slot(int number) { var i = Slots[number - 1]; return i.gameObject.activeSelf && i.sprite != null ? i.sprite.name : null; }
        List<GameObject> Ground => Field<List<GameObject>>(pm, "spawnItem");
        /// <summary>
        /// The slider is the first child of the named button, for example pickButton for pick.
        /// </summary>
        Slider Bar(string button) { return Field<Button>(pm, button + "Button").transform.GetChild(0).GetComponent<Slider>(); }

        [Fact]
        public void WalkingOntoAnItemTakesTheFirstFreeSlotUnlessAllAreFull()
        {
            // The battery pool's count is read before the pickup and must be the same after it,
            // with nothing left on the ground.
            var pool = Field<Queue<GameObject>>(Singleton<PoolManager>.Instance, "spawnBattery");
            int free = pool.Count;
            Take("battery");
            Assert.Equal("battery", Slot(1));
            Assert.Empty(Ground);
            Assert.Equal(free, pool.Count);
            // Fifteen pills fill slots 2 to 16 after the battery in slot 1, so all sixteen slots
            // are taken.
            Take(Enumerable.Repeat("pill", 15).ToArray());
            Assert.Equal("pill", Slot(16));
            // With every slot full, walking onto the knife leaves it on the ground, still active.
            pm.Item_Spawn(new Vector3Int(8, 8), "knife");
            WalkTo(8, 8);
            Assert.Single(Ground);
            Assert.True(Ground[0].activeSelf);
        }

        [Fact]
        public void DragSelectsMovesSwapsAndDropsNextToThePlayer()
        {
            Take("battery", "knife");
            // Dragging a slot onto itself selects it: the knife in slot 2 becomes the player's
            // hand item.
            Do("drag 2 2");
            Assert.Equal("knife", PlayerScript.Hand.name);
            // Dragging slot 1 onto empty slot 5 moves the battery; dragging slot 5 onto slot 2
            // then swaps the two items.
            Do("drag 1 5");
            Assert.Equal(new[] { null, "knife", null, null, "battery" }, Enumerable.Range(1, 5).Select(Slot));
            Do("drag 5 2");
            Assert.Equal(new[] { null, "battery", null, null, "knife" }, Enumerable.Range(1, 5).Select(Slot));
            // Drops at (9,9) and at (6,7) are refused and the battery stays. A drop at (8,8),
            // diagonal to the player on (9,7), is taken.
            Do("drag 2 9 9", "drag 2 6 7");
            Assert.Equal("battery", Slot(2));
            Do("drag 2 8 8");
            Assert.Null(Slot(2));
            Assert.Equal(new Vector3(8, 8), Ground.Single().transform.position);
            // Dropping an empty slot throws in the game code; the host logs it and play goes on.
            Do("drag 3 10 7", "key d");
            Assert.IsType<System.NullReferenceException>(Engine.Errors.Single());
            Assert.Equal(new Vector3(10, 7), PlayerAt);
            Engine.Errors.Clear();
        }

        [Fact]
        public void SpaceUsesBatteryRiceballAndPillOnlyWhenTheyHelp()
        {
            Take("battery", "riceball", "pill");
            // The battery in slot 1 is used first: FlashBattery becomes 10 and the slot empties.
            Do("key space");
            Assert.Equal(10f, PlayerScript.FlashBattery);
            Assert.Null(Slot(1));
            // With all hearts full the riceball is kept. Once half of the last heart is gone it is
            // eaten and fills that heart back to 1.
            Do("drag 2 2", "key space");
            Assert.Equal("riceball", Slot(2));
            var hearts = Field<Image[]>(pm, "playerHp");
            hearts[4].fillAmount = 0.5f;
            Do("key space");
            Assert.Null(Slot(2));
            Assert.Equal(1f, hearts[4].fillAmount);
            // A pill without poison is kept as well.
            Do("drag 3 3", "key space");
            Assert.Equal("pill", Slot(3));
            Spawn("poisonspider", 10, 7);
            // Stepping away and back gives the poison spider turns until poisonCor is set, or for
            // six rounds; the pill then ends the poison.
            for (int i = 0; i < 6 && Field<System.Collections.IEnumerator>(pm, "poisonCor") == null; i++) Do("key s", "wait 0.5", "key w", "wait 0.5");
            Assert.Contains("(poison)", host.View());
            Do("key space");
            Assert.Null(Slot(3));
            Assert.DoesNotContain("(poison)", host.View());
        }

        [Fact]
        public void KnifeIsArmedThenThrownAtTheFirstEnemyOrLandsBeforeRock()
        {
            Take("knife", "knife");
            var queen = Spawn("queenspider", 9, 6);
            // Space arms the knife and s throws it down at the queen on (9,6), the first enemy in
            // line. Its last bar empties, the view shows the throw line and one knife remains.
            Do("key space", "key s");
            Assert.Equal(new[] { 1f, 0f }, Field<Image[]>(queen, "hp").Select(h => h.fillAmount));
            Assert.Contains("throw line (9, 7, 0) -> (9, 6, 0)", host.View());
            Assert.Equal(1, Slots.Count(s => s.gameObject.activeSelf));
            // The second knife, thrown right with no enemy in line, lands on (10,7), the edge of
            // the open middle.
            Do("wait 1", "drag 2 2", "key space", "key d");
            var knife = Ground.Single();
            Assert.Equal(new Vector3(10, 7), knife.transform.position);
            Assert.Null(Slot(2));
            // Walking onto it puts it in slot 1, the first free slot, since the first knife left
            // that slot.
            WalkTo(10, 7);
            Assert.Equal("knife", Slot(1));
        }

        [Fact]
        public void PaintgunInksARockAndBreakingItRemovesTheInk()
        {
            Take("paintgun");
            // After both right clicks there must be a single ink, lying on (10,5), and the
            // paintgun must be gone from slot 1.
            Do("rclick 10 5", "rclick 9 5");
            var ink = Ground.Single();
            Assert.Equal("ink", ink.GetComponent<Object>().Name);
            Assert.Equal(new Vector3(10, 5), ink.transform.position);
            Assert.Null(Slot(1));
            // Breaking the inked rock from (10,6) takes the ink off the ground list.
            WalkTo(10, 6);
            Do("click 10 5");
            Assert.DoesNotContain(ink, Ground);
        }

        [Fact]
        public void FlashlightTogglesDrainsPerStepAndGoesOffWhenEmpty()
        {
            var light = Field<UnityEngine.Rendering.Universal.Light2D>(PlayerScript, "myLight");
            // The press is made with no battery in yet, and host.Do must give a non-null result
            // for it, as for the pick and durability presses below before enough ametis.
            Assert.NotNull(host.Do("press flash"));
            Take("battery");
            Do("key space", "press flash");
            // A radius of 2.75 means lit and 1.75 unlit; the three presses turn the light on, off
            // and on.
            Assert.Equal(2.75f, light.pointLightOuterRadius);
            Do("press flash");
            Assert.Equal(1.75f, light.pointLightOuterRadius);
            Do("press flash");
            // Six steps up and down keep the player in the middle and leave FlashBattery at 1; the
            // seventh step empties it.
            for (int i = 0; i < 6; i++) Do(i % 2 == 0 ? "key w" : "key s");
            Assert.Equal(1f, PlayerScript.FlashBattery);
            Do("key w");
            Assert.Equal(0f, PlayerScript.FlashBattery);
            // At 0 the light drops back to 1.75, the flash button is disabled and its image fades
            // to alpha 0.3.
            Assert.Equal(1.75f, light.pointLightOuterRadius);
            Assert.False(Field<Button>(pm, "flashButton").enabled);
            Assert.Equal(0.3f, Field<Image>(pm, "flashImage").color.a);
        }

        [Fact]
        public void PickUpgradeCostsTheNextLevelsAmetisAndRaisesItsAbility()
        {
            Assert.NotNull(host.Do("press pick"));
            Take("ametis", "ametis", "ametis", "ametis");
            // With four ametis and the pick bar charged to 10, the panel shows 4 held against a
            // cost of 1, in green.
            pm.Item_Energe("pick", 10);
            Do("press pick");
            Assert.Contains("ametis <color=green>4</color>/1", host.View());
            // Efficiency spends one ametis, raises the level to 1, empties the pick bar and sets
            // breakRange to 2 and craftRange to 2.3.
            Do("press efficiency");
            Assert.Equal(1, Field<int>(pm, "nowPickLevel"));
            Assert.Equal(3, Slots.Count(s => s.gameObject.activeSelf));
            Assert.Equal(0f, Bar("pick").value);
            Assert.Equal(2, Field<int>(PlayerScript, "breakRange"));
            Assert.Equal(2.3f, Field<float>(PlayerScript, "craftRange"));
            pm.Item_Energe("pick", 15);
            Do("press pick");
            // The next level costs 4 while only 3 are held, shown in red; power and luck are both
            // refused and the level stays 1.
            Assert.Contains("ametis <color=red>3</color>/4", host.View());
            Do("press power", "press luck");
            Assert.Equal(1, Field<int>(pm, "nowPickLevel"));
            Do("press close");
            Assert.DoesNotContain("pick upgrade panel", host.View());
            // A fourth ametis covers the cost: power gives AttackPower 1 and all four are spent.
            Take("ametis");
            Do("press pick", "press power");
            Assert.Equal(1f, PlayerScript.AttackPower);
            Assert.Equal(0, Slots.Count(s => s.gameObject.activeSelf));
            pm.Item_Energe("pick", 20);
            // With eight more ametis and a charge of 20, luck sets luckyValue to 0.1.
            Take("ametis", "ametis", "ametis", "ametis", "ametis", "ametis", "ametis", "ametis");
            Do("press pick", "press luck");
            Assert.Equal(0.1f, Field<float>(PlayerScript, "luckyValue"));
        }

        [Fact]
        public void DurabilityButtonSpendsTenAmetisForTwenty()
        {
            // Nine ametis are one short and the press is refused. With ten, the slider goes from
            // 50 to 70, all ten are spent and only the battery is left.
            Field<Slider>(pm, "durabilitySlider").value = 50;
            Take(Enumerable.Repeat("ametis", 9).ToArray());
            Assert.NotNull(host.Do("press durability"));
            Take("ametis", "battery");
            Do("press durability");
            Assert.Equal(70f, Field<Slider>(pm, "durabilitySlider").value);
            Assert.Equal(new[] { "battery" }, Slots.Where(s => s.gameObject.activeSelf).Select(s => s.sprite.name));
        }

        [Fact]
        public void AmetisStoneOffersThreeAndSellsOneForItsCost()
        {
            var stone = Field<GameObject>(pm, "spawnAmetisstone");
            // The stone is placed above (8,7), so that stepping up from there bumps into it.
            stone.transform.position = new Vector3(8, 8);
            stone.SetActive(true);
            WalkTo(8, 7);
            Do("key w", "wait 0.5");
            // Offer buttons are found by a plus sign in their name, and exactly three must be
            // shown.
            var offers = Object.FindObjectsOfType<Button>().Where(b => b.name.Contains('+')).Select(b => b.name).ToList();
            Assert.Equal(3, offers.Count);
            Do("press stoneclose");
            Assert.DoesNotContain("ametis stone panel", host.View());
            var content = Field<GameObject>(pm, "abilityContent").transform;
            // Every ability child and the panel are forced active so that the offer can be pressed
            // without ametis; the stone must stay, showing that nothing was sold.
            for (int i = 0; i < content.childCount; i++) content.GetChild(i).gameObject.SetActive(true);
            Field<GameObject>(pm, "AmetisstonePanel").SetActive(true);
            Do("press flashbattery30+ 2");
            Assert.True(stone.activeSelf);
            Take("ametis", "ametis");
            WalkTo(8, 7);
            // With two ametis the same offer sells: FlashBattery becomes 30, the stone goes away
            // and both ametis are spent.
            Do("key w", "wait 0.5", "press flashbattery30+ 2");
            Assert.Equal(30f, PlayerScript.FlashBattery);
            Assert.False(stone.activeSelf);
            Assert.Equal(0, Slots.Count(s => s.gameObject.activeSelf));
        }

        [Fact]
        public void SkullDropsItemsOnOpenSidesAndANameplate()
        {
            var skull = Field<GameObject>(pm, "spawnSkull");
            // The skull is placed one cell left of the player, so key a bumps into it without
            // moving.
            skull.transform.position = new Vector3(8, 7);
            skull.SetActive(true);
            Do("key a", "wait 0.5");
            Assert.False(skull.activeSelf);
            Assert.Equal(new Vector3(9, 7), PlayerAt);
            // Items fall on the open cells (8,8) and (8,6) beside the skull but not on (7,7). The
            // nameplate lies on the skull's own cell, and slot 1 is filled.
            var cells = Ground.Select(g => g.transform.position).ToList();
            Assert.Contains(new Vector3(8, 8), cells);
            Assert.Contains(new Vector3(8, 6), cells);
            Assert.DoesNotContain(new Vector3(7, 7), cells);
            Assert.Equal("nameplate", Ground.Single(g => g.transform.position == new Vector3(8, 7)).GetComponent<Object>().Name);
            Assert.NotNull(Slot(1));
        }
    }
}
