/*
 * Plays the tutorial from a script of host commands, one per line of tutorial.txt, then checks
 * that the real game begins from its starting values. The other tests enter the game with
 * EnterGame from World. One shows that tutorial signals sent out of turn leave the speech and
 * guide counters where they were. The other shows that item drops during the tutorial follow a
 * fixed repeating order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TutorialTests : World
    {
        [Fact]
        public void TutorialPlaysToItsLadderAndTheRealGameStartsAfresh()
        {
            // Every scripted line goes through Do, so any refused command fails the test.
            foreach (var line in File.ReadAllLines("tutorial.txt")) Do(line);
            var pm = host.Play;
            Assert.False(Singleton<GameManager>.Instance.Tutorial);
            Assert.Equal(1, Tilemap().cellBounds.xMin);
            Assert.Equal(new Vector3(9, 7), PlayerAt);
            // The pick, power, efficiency and luck levels and the day counter all restart at zero.
            Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { "nowPickLevel", "powerLevel", "efficiencyLevel", "luckLevel", "nowDay" }.Select(f => Field<int>(pm, f)));
            Assert.Equal(1000, Field<int>(pm, "depth"));
            Assert.Equal(10f, Field<Button>(pm, "pickButton").transform.GetChild(0).GetComponent<Slider>().maxValue);
            Assert.Equal("pick0", Field<Button>(pm, "pickButton").transform.GetChild(1).GetComponent<Image>().sprite.name);
            Assert.Equal(0.5f, PlayerScript.AttackPower);
            Assert.Equal(0f, PlayerScript.FlashBattery);
            Assert.All(Field<Image[]>(pm, "invenItemImage"), i => Assert.False(i.gameObject.activeSelf));
            Assert.All(Field<Image[]>(pm, "playerHp"), h => Assert.Equal(1f, h.fillAmount));
            Assert.Equal(100f, Field<Slider>(pm, "durabilitySlider").value);
            Assert.Equal(0.3f, PlayerScript.ItemLuck);
            // The first morning is a whole phase: the tutorial's clock is not carried over.
            Do("wait 15");
            Assert.True(Field<Image>(pm, "progressImage").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("progress_morning"));
            // Emptying the first heart ends the run so that restart can be pressed.
            Field<Image[]>(pm, "playerHp")[0].fillAmount = 0;
            Do("wait 0.1", "press restart", "wait 12");
            // After restarting, the floor is rebuilt with the same starting bounds, and the
            // tutorial flag stays off.
            Assert.Equal(1, Tilemap().cellBounds.xMin);
            Assert.False(Field<bool>(host.Play, "isTutorial"));
        }

        static UnityEngine.Tilemaps.Tilemap Tilemap() { return Object.FindObjectOfType<UnityEngine.Tilemaps.Tilemap>(); }

        [Fact]
        public void SignalsOutOfTurnDoNothing()
        {
            var pm = EnterGame(true);
            var tm = Field<TutorialManager>(pm, "tutorialManager");
            Do("wait 8");
            Assert.Contains("guide: Walk with W A S D.", host.View());
            // Every signal is sent while only the first guide is showing.
            foreach (var signal in new[] { "break", "itemget", "itemclick", "usebattery", "onflash", "bomb", "shootpaintgun", "monsterspawn", "monsterdie", "webstop", "pickbutton", "pickupgrade", "durabilityrestore", "itemdrop", "invendrop", "weaponattack", "eat", "exit" })
                tm.Tutorial_Signal(signal);
            Do("wait 10");
            // Ten more seconds move the speech on to 2, while the ignored signals leave the guide
            // at 1.
            Assert.Equal(new[] { 2, 1 }, new[] { Field<int>(tm, "speechCount"), Field<int>(tm, "guideCount") });
            Assert.False(pm.TutorialEnd);
            Assert.Contains("guide: Walk with W A S D.", host.View());
        }

        [Fact]
        public void TutorialItemsComeInAFixedCycle()
        {
            var pm = EnterGame(true);
            var spawned = new List<string>();
            var ground = Field<List<GameObject>>(pm, "spawnItem");
            for (int i = 0; i < 6; i++)
            {
                // A null item name lets the tutorial choose what drops.
                pm.Item_Spawn(new Vector3Int(-4, -1), null);
                spawned.Add(string.Join(",", ground.GroupBy(g => g.GetComponent<Object>().Name).Select(g => g.Key + g.Count())));
                // Clearing the list means each round counts only its own drop.
                ground.Clear();
            }
            // The sixth drop repeats the first, so the cycle is five drops long.
            Assert.Equal(new[] { "battery1", "paintgun1", "ametis11", "knife3", "riceball1", "battery1" }, spawned);
        }
    }
}
