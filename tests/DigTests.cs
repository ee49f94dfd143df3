/*
 * Exercises digging, walking, death, floor changes, the day cycle and the camera on a generated
 * floor through xUnit. The constructor enters a game, so every test starts on a fresh floor with
 * its own PlayManager. State is read back by field name through Field. Input goes in as text
 * commands to Do and WalkTo, and time passes only through the waits in those commands, so a check
 * after a wait sees what the game loop did meanwhile. Cells gives the floor's cell list, and Count
 * pairs it by index with the inTile list.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>A real (non-tutorial) floor: the 16 x 12 game map, spawn at (9,7) in an open 3 x 3.</summary>
    public class DigTests : World
    {
        /// <summary>
        /// Replaced in the one test that restarts the host, so later reads in that test go to the
        /// new game.
        /// </summary>
        PlayManager pm;
        public DigTests() { pm = EnterGame(false); }

        IEnumerable<Vector3Int> Cells => Field<List<Vector3Int>>(pm, "tileLocation");
        /// <summary>
        /// The eight neighbour offsets, centre excluded; a shown number must equal the count of
        /// bombs under these cells.
        /// </summary>
        static readonly Vector3Int[] Around = { new(-1, -1), new(-1, 0), new(-1, 1), new(0, -1), new(0, 1), new(1, -1), new(1, 0), new(1, 1) };

        /// <summary>A rock over a bomb that can be broken from the open middle, and where to stand.</summary>
        (Vector3Int bomb, Vector3Int stand) ReachableBomb()
        {
            // Returns the first bomb, in list order, that lies within 1.5 of some cell of the open
            // 3 x 3. A distance of 1.5 takes side and diagonal neighbours (1 and about 1.41) and
            // leaves out cells two away. For a bomb at (11,8), x 8 and 9 are too far, (10,6) is
            // about 2.24 away, and (10,7) at about 1.41 is returned as the stand.
            foreach (var b in Cells.Where(c => Under(c.x, c.y) == "BOMB"))
                for (int x = 8; x <= 10; x++)
                    for (int y = 6; y <= 8; y++)
                        if ((new Vector3(x, y) - (Vector3)b).magnitude <= 1.5f) return (b, new Vector3Int(x, y));
            // Fails the test when no bomb on this floor borders the middle, rather than returning
            // a default.
            throw new Xunit.Sdk.XunitException("no bomb next to the open middle");
        }

        /// <summary>
        /// Finds the cell's index in Cells and reads inTile at that index, so the two lists must
        /// stay parallel; a cell missing from Cells gives index -1, which is out of range.
        /// </summary>
        int Count(int x, int y) { return System.Convert.ToInt32(Field<System.Collections.IList>(pm, "inTile")[Cells.ToList().IndexOf(new Vector3Int(x, y))]); }

        [Fact]
        public void FloorIsBuiltWithBombsNumbersAndHiddenThings()
        {
            var bombs = Cells.Where(c => Under(c.x, c.y) == "BOMB").ToList();
            Assert.Equal(8, bombs.Count);
            // Each bomb must still be hidden under an unbroken rock.
            Assert.All(bombs, b => Assert.Equal("Weak_Wall", Tile(b.x, b.y)));
            // A tile whose name is one character is taken as a shown number and must equal, as a
            // string, how many of its eight neighbours hold a bomb.
            foreach (var c in Cells.Where(c => Tile(c.x, c.y).Length == 1))
                Assert.Equal(Around.Count(d => bombs.Contains(new Vector3Int(c.x + d.x, c.y + d.y))).ToString(), Tile(c.x, c.y));
            // The ladder, skull and stone may not sit on a bomb or a wall, and each is active
            // exactly when its cell is not covered by a rock.
            foreach (var name in new[] { "spawnLadder", "spawnSkull", "spawnAmetisstone" })
            {
                var thing = Field<GameObject>(pm, name);
                // The int casts drop fractions, so the positions are read as whole cells.
                var cell = new Vector3Int((int)thing.transform.position.x, (int)thing.transform.position.y);
                Assert.NotEqual("BOMB", Under(cell.x, cell.y));
                Assert.NotEqual("Wall", Tile(cell.x, cell.y));
                Assert.Equal(Tile(cell.x, cell.y) != "Weak_Wall", thing.activeSelf);
            }
            Assert.Equal(new Vector3(9, 7), PlayerAt);
            // The map change panel must be fully transparent once play has started.
            Assert.True(Field<GameObject>(pm, "mapChangePanel").GetComponent<Image>().color.a <= 0);
            // On seed 325 a random pick for the stone falls on the skull's cell; the stone goes elsewhere.
            host = Host.Start(325);
            pm = EnterGame(false);
            Assert.Equal(3, new[] { "spawnLadder", "spawnSkull", "spawnAmetisstone" }.Select(n => Field<GameObject>(pm, n).transform.position).Distinct().Count());
        }

        [Fact]
        public void WalkingStepsOntoOpenFloorOnlyAndGivesEnemiesATurn()
        {
            // The spider stands diagonally below left of the player, and after one player step its
            // rest counter must read 3.
            var spider = Spawn("spider", 8, 6);
            Do("key w");
            Assert.Equal(new Vector3(9, 8), PlayerAt);
            Assert.Equal(3, Field<int>(spider, "nowRestTime"));
            // From (9,8) the step up to (9,9) is refused and the step right reaches (10,8); the
            // last step right, toward (11,8), is refused as well.
            Do("key w", "key d");
            Assert.Equal(new Vector3(10, 8), PlayerAt);
            Do("key d");
            Assert.Equal(new Vector3(10, 8), PlayerAt);
        }

        [Fact]
        public void ClickBreaksRockInReachShowsItsCountAndChargesThePick()
        {
            // The step to (9,8) puts (9,9) in reach. Breaking it shows the number Count holds for
            // that cell, turns the rock above into Half_Weak_Wall and fills the pick slider to 1.
            Do("key w", "click 9 9");
            Assert.Equal(Count(9, 9).ToString(), Tile(9, 9));
            Assert.Equal("Half_Weak_Wall", Tile(9, 10));
            Assert.Equal(1f, Field<Button>(pm, "pickButton").transform.GetChild(0).GetComponent<Slider>().value);
            var before = Cells.Select(c => Tile(c.x, c.y)).ToList();
            // All three targets are far from (9,8), so no tile may change and the slider stays at
            // 1.
            Do("click 5 5", "click 0 0", "click 9 12");
            Assert.Equal(before, Cells.Select(c => Tile(c.x, c.y)).ToList());
            Assert.Equal(1f, Field<Button>(pm, "pickButton").transform.GetChild(0).GetComponent<Slider>().value);
        }
            [Fact]
        public void ZeroFloodsItsNeighboursOneRingPerBreakRangeLeft()
        {
            // Picks a ZERO cell in row 9, directly above the open middle; First throws if this
            // floor has none there.
            var zero = Cells.First(c => c.y == 9 && c.x >= 8 && c.x <= 10 && Under(c.x, c.y) == "ZERO");
            Do("key w");
            // Standing right below it on row 8 puts it one step away.
            WalkTo(zero.x, 8);
            PlayerScript.Pick_Upgrade(2, 1.5f, 0);
            Do("click " + zero.x + " 9");
            // Breaking the zero opens its whole first ring, so none of its eight neighbours may
            // still be a full rock.
            Assert.All(Around, d => Assert.NotEqual("Weak_Wall", Tile(zero.x + d.x, 9 + d.y)));
            // Row 11, two rows up, lies outside that ring and must still hold rock, whole or half,
            // across five cells.
            Assert.All(new[] { -2, -1, 0, 1, 2 }, dx => Assert.Contains(Tile(zero.x + dx, 11), new[] { "Weak_Wall", "Half_Weak_Wall" }));
        }

        [Fact]
        public void BombCostsDurabilityAndShakesHardestAndEmptyDurabilityKills()
        {
            // The player stands next to a bomb with exactly 20 durability left before breaking it.
            var (bomb, stand) = ReachableBomb();
            WalkTo(stand.x, stand.y);
            Field<Slider>(pm, "durabilitySlider").value = 20;
            Do("click " + bomb.x + " " + bomb.y);
            Assert.Equal("Bomb", Tile(bomb.x, bomb.y));
            // The bomb must take all 20, and reaching 0 ends the run: the view shows the death
            // text and gameStart is cleared.
            Assert.Equal(0f, Field<Slider>(pm, "durabilitySlider").value);
            Assert.Equal(0.3f, Field<float>(pm, "beforeCamShakeDistance"));
            Assert.Contains("you died", host.View());
            Assert.False(Field<bool>(pm, "gameStart"));
        }

        [Fact]
        public void FirstEmptyHeartKillsThenRestartAndMainLoad()
        {
            var hearts = Field<Image[]>(pm, "playerHp");
            // Every heart but the first is emptied and the first is left at half, so a single hit
            // from the zombie is enough to kill.
            foreach (var h in hearts) h.fillAmount = 0;
            hearts[0].fillAmount = 0.5f;
            Spawn("zombie", 10, 7);
            // Stepping down and back up gives the zombie turns; the loop stops once the first
            // heart is empty, or after six rounds.
            for (int i = 0; i < 6 && hearts[0].fillAmount > 0; i++) Do("key s", "wait 0.5", "key w", "wait 0.5");
            // The short wait lets the game react to the empty heart before the view is read.
            Do("wait 0.1");
            Assert.Contains("you died", host.View());
            // Restart shows the loading page and builds a new PlayManager, which from here is
            // reached only through host.Play.
            Do("press restart");
            Assert.True(Singleton<GameManager>.Instance.LoadingPage);
            Assert.NotSame(pm, host.Play);
            // After 12 seconds the new floor has a full first heart and the player is back on
            // (9,7).
            Do("wait 12");
            Assert.Equal(1f, Field<Image[]>(host.Play, "playerHp")[0].fillAmount);
            Assert.Equal(new Vector3(9, 7), PlayerAt);
            // Emptying the first heart of the new game kills again, and from the death screen main
            // returns to the Start scene.
            Field<Image[]>(host.Play, "playerHp")[0].fillAmount = 0;
            Do("wait 0.1", "press main");
            Assert.Equal("Start", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Sets the depth, puts an active ladder on (8,7), one cell left of the spawn, and steps
        /// onto it with a, so callers only have to wait and check.
        /// </summary>
        void StepOnLadderAt(int depth)
        {
            Scenes.Set(pm, "depth", depth);
            var ladder = Field<GameObject>(pm, "spawnLadder");
            ladder.transform.position = new Vector3(8, 7);
            ladder.SetActive(true);
            Do("key a");
        }

        [Fact]
        public void LadderClearsTheFloorAndBuildsOneTenToFiftyMetresUp()
        {
            // An enemy and an item are placed so that clearing the floor has something to remove.
            Spawn("spider", 10, 6);
            pm.Item_Spawn(new Vector3Int(10, 8), "pill");
            // A used skull left on the ladder's cell does not hide the ladder.
            var skull = Field<GameObject>(pm, "spawnSkull");
            skull.SetActive(false);
            skull.transform.position = new Vector3(8, 7);
            // From 1000 the ladder must bring the player to a depth between 950 and 990, that is
            // 10 to 50 metres up.
            StepOnLadderAt(1000);
            // Within 2.5 seconds the enemy, item and object lists must all be empty.
            Do("wait 2.5");
            Assert.Empty(Field<List<GameObject>>(pm, "spawnEnemy"));
            Assert.Empty(Field<List<GameObject>>(pm, "spawnItem"));
            Assert.Empty(Field<List<GameObject>>(pm, "spawnObject"));
            Do("wait 6");
            int depth = Field<int>(pm, "depth");
            Assert.InRange(depth, 950, 990);
            // The floor text is the depth followed by m, for example 970m.
            Assert.Equal(depth + "m", Field<TMPro.TextMeshProUGUI>(pm, "floorText").text);
            // At this depth no skull is expected.
            Assert.False(Field<bool>(pm, "isSkull"));
            Assert.Equal(new Vector3(9, 7), PlayerAt);
            Assert.True(PlayerObject.activeSelf);
        }

        [Fact]
        public void CrossingTwoHundredMetresBringsASkullAndZeroEndsTheRun()
        {
            // An uncovered skull that was not stepped on stays behind on a floor without one.
            var skull = Field<GameObject>(pm, "spawnSkull");
            skull.transform.position = new Vector3(10, 8);
            skull.SetActive(true);
            // From 255 the ladder rises 10 to 50 metres; after 3 seconds isSkull must be true
            // exactly when the depth read at that moment is under 200.
            StepOnLadderAt(200 + 55);
            Do("wait 3");
            Assert.Equal(Field<int>(pm, "depth") < 200, Field<bool>(pm, "isSkull"));
            Do("wait 6");
            // Once the floor change is over, the old skull object is inactive.
            Assert.False(skull.activeSelf);
            // From 9, any rise of 10 or more would pass zero; the test expects depth 0, the End
            // scene and the loading page.
            StepOnLadderAt(9);
            Do("wait 3");
            Assert.Equal(0, Field<int>(pm, "depth"));
            Assert.Equal("End", SceneManager.GetActiveScene().name);
            Assert.True(Singleton<GameManager>.Instance.LoadingPage);
        }

        [Fact]
        public void HoleStartsTheNextFloorDeeper()
        {
            // A hole one cell left of the spawn. Stepping into it and waiting 8 seconds must give
            // a depth of 1001 to 1100 and put the player back on the spawn.
            pm.Object_Spawn(new Vector3Int(8, 7), "hole");
            Do("key a", "wait 8");
            Assert.InRange(Field<int>(pm, "depth"), 1001, 1100);
            Assert.Equal(new Vector3(9, 7), PlayerAt);
        }

        [Fact]
        public void DayTurnsMorningAfternoonNightAndCountsDays()
        {
            var anim = Field<Image>(pm, "progressImage").GetComponent<Animator>();
            // With realTime reset to 0, the 30.1 second waits reach afternoon at 30.1 s, night at
            // 60.2 s and morning again at 90.3 s.
            Scenes.Set(pm, "realTime", 0f);
            foreach (var state in new[] { "progress_afternoon", "progress_night", "progress_morning" })
            {
                Assert.Equal("0", Field<TMPro.TextMeshProUGUI>(pm, "dayCountText").text);
                Do("wait 30.1");
                Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName(state), state);
            }
            // The day counter stays 0 through all three phases and reads 1 only after morning
            // returns.
            Assert.Equal("1", Field<TMPro.TextMeshProUGUI>(pm, "dayCountText").text);
        }

        [Fact]
        public void CameraFollowsShakesWiderOnlyAndStops()
        {
            var cam = Camera.main.transform;
            // The camera must be closer to the player one second later than it is at the start.
            float before = (PlayerAt - cam.position).magnitude;
            Do("wait 1");
            Assert.True((PlayerAt - cam.position).magnitude < before);
            var (bomb, stand) = ReachableBomb();
            WalkTo(stand.x, stand.y);
            Do("click " + bomb.x + " " + bomb.y);
            // Breaking the bomb starts a shake, kept in camShakeCor.
            var wide = Field<System.Collections.IEnumerator>(pm, "camShakeCor");
            Assert.NotNull(wide);
            // Picks the first full rock within 1.5 of the player, that is a side or diagonal
            // neighbour.
            var rock = Cells.First(c => Tile(c.x, c.y) == "Weak_Wall" && (new Vector3(c.x, c.y) - PlayerAt).magnitude <= 1.5f);
            Do("click " + rock.x + " " + rock.y);
            // Breaking a plain rock while the bomb's shake runs must not replace it: the same
            // enumerator is still stored.
            Assert.Same(wide, Field<System.Collections.IEnumerator>(pm, "camShakeCor"));
            pm.Stop_Camera_shake();
            // Stopping the shake clears the field, after which a plain rock does start a new
            // shake.
            Assert.Null(Field<System.Collections.IEnumerator>(pm, "camShakeCor"));
            rock = Cells.First(c => Tile(c.x, c.y) == "Weak_Wall" && (new Vector3(c.x, c.y) - PlayerAt).magnitude <= 1.5f);
            Do("click " + rock.x + " " + rock.y);
            Assert.NotNull(Field<System.Collections.IEnumerator>(pm, "camShakeCor"));
        }

        [Fact]
        public void EnemiesGetATurnEveryMoveBlockCountCountedClicksOnly()
        {
            // (8,6) is open floor, so these clicks break nothing and breakCount stays 0.
            Do("click 8 6", "click 8 6", "click 8 6", "click 8 6");
            Assert.Equal(0, Field<int>(pm, "breakCount"));
            var spider = Spawn("spider", 9, 6);
            // The spider sits next to the player. Its rest counter stays 0 through two more clicks
            // and becomes 3 on the third, so clicks give a turn only after several of them, not on
            // each one.
            Do("click 8 6", "click 8 6");
            Assert.Equal(0, Field<int>(spider, "nowRestTime"));
            Do("click 8 6");
            Assert.Equal(3, Field<int>(spider, "nowRestTime"));
        }
    }
}
