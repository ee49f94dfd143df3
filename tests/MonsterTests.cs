/*
 * Tests enemy behaviour on a fresh floor through xUnit: attacks, hits on hearts, movement and
 * rest, poison, and the rules for queens, babies, bats, zombies, moles and webs. Each test enters
 * a game in the constructor, spawns enemies on chosen cells and gives them turns, either by player
 * steps through Do or by Turn. Go_Tile is called directly to put an enemy onto a cell, and its
 * false result is checked where the move must be refused. Bars and hearts are compared as fill
 * amounts, with FloatNear where subtraction leaves float error.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Monsters on a real floor: the player starts at (9,7) in the open 3 x 3 of (8..10, 6..8).</summary>
    public class MonsterTests : World
    {
        PlayManager pm;
        public MonsterTests() { pm = EnterGame(false); }

        List<GameObject> Enemies => Field<List<GameObject>>(pm, "spawnEnemy");
        List<GameObject> Ground => Field<List<GameObject>>(pm, "spawnItem");
        Image[] Hearts => Field<Image[]>(pm, "playerHp");
        /// <summary>
        /// The fill amounts of the enemy's hp images in order, so the last entry is the bar that
        /// drains first.
        /// </summary>
        static float[] Bars(Enemy e) { return Field<Image[]>(e, "hp").Select(h => h.fillAmount).ToArray(); }

        /// <summary>Gives the enemies one turn, as a player's step or lunge does.</summary>
        void Turn(int count = 1)
        {
            // Each turn sets TurnChange and then waits half a second, the same wait the tests use
            // after a player's step.
            for (int i = 0; i < count; i++) { pm.TurnChange = true; Do("wait 0.5"); }
        }

        [Fact]
        public void WalkingIntoAnEnemyAttacksItUntilItDiesAndDropsAmetis()
        {
            var spider = Spawn("spider", 10, 7);
            // Walking right into the spider lunges: the player shows at 9.5, halfway, during the
            // hit and is back on (9,7) after 0.5 s. One hit takes half of the spider's only bar.
            Do("key d");
            Assert.Equal(new Vector3(9.5f, 7), PlayerAt);
            Assert.Equal(new[] { 0.5f }, Bars(spider));
            Do("wait 0.5");
            Assert.Equal(new Vector3(9, 7), PlayerAt);
            Assert.Equal(3, Field<int>(spider, "nowRestTime"));
            // A second hit empties the bar. A second later the spider is out of the list and
            // inactive, and one ametis lies on its cell.
            Do("key d", "wait 1");
            Assert.DoesNotContain(spider.gameObject, Enemies);
            Assert.False(spider.gameObject.activeSelf);
            Assert.Equal("ametis", Ground.Single().GetComponent<Object>().Name);
            Assert.Equal(new Vector3(10, 7), Ground.Single().transform.position);
        }

        [Fact]
        public void EnemyOnThePlayersCellHurtsByItsPowerButABabyOnlyTouches()
        {
            var baby = Spawn("babyspider", 10, 7);
            // Moving the baby onto the player's cell is refused and costs no heart.
            Assert.False(pm.Go_Tile(new Vector3Int(9, 7), "enemy", baby.gameObject));
            Assert.All(Hearts, h => Assert.Equal(1f, h.fillAmount));
            var spider = Spawn("spider", 9, 8);
            // Over two turns a spider on (9,8) takes half of the last heart and keeps its own cell
            // instead of stepping onto the player.
            Turn(2);
            Assert.Equal(new[] { 1f, 1f, 1f, 1f, 0.5f }, Hearts.Select(h => h.fillAmount));
            Assert.Equal(new Vector3(9, 8), spider.transform.position);
        }

        [Fact]
        public void SpiderRestsAfterRestTimeMovesClosesInAcrossFirstAndWebsItsCell()
        {
            var spider = Spawn("poisonspider", 8, 6);
            // The poison spider leaves a web on its spawn cell, the only object on the floor.
            Assert.Equal("web", Field<List<GameObject>>(pm, "spawnObject").Single().GetComponent<Object>().Name);
            // It stays put for the first turn; on the second it moves to (9,6), along x before y,
            // which puts it next to the player.
            Turn();
            Assert.Equal(new Vector3(8, 6), spider.transform.position);
            Turn();
            Assert.Equal(new Vector3(9, 6), spider.transform.position);
            // With vision 0 it wanders. Each step must be to a side neighbour or none, since the
            // limit of 1.01 leaves out diagonals at about 1.41.
            spider.VisionDistance = 0;
            var cells = new List<Vector3>();
            for (int i = 0; i < 12; i++) { Turn(); cells.Add(spider.transform.position); }
            Assert.All(cells.Zip(cells.Skip(1)), p => Assert.True((p.First - p.Second).magnitude <= 1.01f));
            // Over eight more turns the rest counter must run 3, 2, 1, 0 and back to 3, and on
            // each turn that sets it back to 3 the spider keeps its cell.
            var rest = Enumerable.Range(0, 8).Select(i => { Turn(); return (Field<int>(spider, "nowRestTime"), spider.transform.position); }).ToList();
            Assert.All(rest.Zip(rest.Skip(1)), p => Assert.Equal(p.First.Item1 == 0 ? 3 : p.First.Item1 - 1, p.Second.Item1));
            Assert.All(rest.Zip(rest.Skip(1)).Where(p => p.Second.Item1 == 3), p => Assert.Equal(p.First.Item2, p.Second.Item2));
        }

        [Fact]
        public void PoisonDrainsTheLastFilledHeartForFiveSecondsAndDoesNotStack()
        {
            var spider = Spawn("poisonspider", 10, 7);
            // Two turns let the spider next to the player hit and start the poison.
            Turn(2);
            var poison = Field<System.Collections.IEnumerator>(pm, "poisonCor");
            Assert.NotNull(poison);
            Assert.Contains("(poison)", host.View());
            // A second hit must not start another poison: the stored coroutine is the same object.
            pm.Go_Tile(new Vector3Int(9, 7), "enemy", spider.gameObject);
            Assert.Same(poison, Field<System.Collections.IEnumerator>(pm, "poisonCor"));
            // After five seconds the poison is over and its mark is gone from the view.
            Do("wait 5");
            Assert.Null(Field<System.Collections.IEnumerator>(pm, "poisonCor"));
            Assert.DoesNotContain("(poison)", host.View());
            Assert.Equal(new[] { 1f, 1f, 1f, 0.6f, 0f }, Hearts.Select(h => h.fillAmount), new FloatNear());
        }

        [Fact]
        public void QueenSplitsIntoFourBabiesOnTheOpenCellsAround()
        {
            Take("knife", "knife");
            WalkTo(9, 6);
            // Breaking the rock at (9,5) opens the cell below where the queen will stand, so all
            // four of its side cells are open.
            Do("click 9 5", "wait 0.5");
            WalkTo(9, 8);
            var queen = Spawn("queenspider", 9, 6);
            // The first knife, thrown down from (9,8), takes the queen's second bar.
            Do("key space", "key s", "wait 0.5");
            Assert.Equal(new[] { 1f, 0f }, Bars(queen));
            Do("drag 2 2", "key space", "key s");
            var babies = Enemies.Select(e => e.GetComponent<Enemy>()).Where(e => e.Name == "babyspider").Select(e => e.transform.position).ToList();
            Assert.Equal(4, babies.Count);
            // The second knife kills it, and the four babies must stand above, below, left and
            // right of (9,6), in that order.
            Assert.Equal(new[] { new Vector3(9, 7), new Vector3(9, 5), new Vector3(8, 6), new Vector3(10, 6) }, babies);
        }

        [Fact]
        public void BabySpiderGrowsIntoASpiderAfterItsSteps()
        {
            var baby = Spawn("babyspider", 8, 6);
            // Up to 300 turns. The baby is gone once it grows, and the newest enemy is a spider on
            // the baby's last cell.
            for (int i = 0; i < 300 && baby.gameObject.activeSelf; i++) Turn();
            Assert.False(baby.gameObject.activeSelf);
            var spider = Enemies.Last().GetComponent<Enemy>();
            Assert.Equal("spider", spider.Name);
            Assert.Equal(baby.transform.position, spider.transform.position);
        }

        [Fact]
        public void BatStealsTheFirstFilledSlotAndDropsItOnDeath()
        {
            Take("battery");
            var bat = (Bat)Spawn("bat", 10, 7);
            // Up to six turns, until the bat has taken the battery; its stolen item image shows
            // and the inventory line of the view no longer lists a battery.
            for (int i = 0; i < 6 && bat.ItemName == null; i++) Turn();
            Assert.Equal("battery", bat.ItemName);
            Assert.True(Field<Image>(bat, "stealItemImage").gameObject.activeSelf);
            Assert.DoesNotContain("battery", host.View().Split('\n').First(l => l.StartsWith("inventory")));
            var second = (Bat)Spawn("bat", 9, 6);
            // With the inventory now empty, a second bat reaching the player takes nothing.
            pm.Go_Tile(new Vector3Int(9, 7), "enemy", second.gameObject);
            Assert.Null(second.ItemName);
            var cell = bat.transform.position;
            // The key toward the bat is chosen from its cell, which is taken to be a side
            // neighbour of (9,7). Two hits kill it, and the battery lies where it died.
            Do(cell.x > 9 ? "key d" : cell.y > 7 ? "key w" : cell.x < 9 ? "key a" : "key s", "wait 0.5");
            Do(cell.x > 9 ? "key d" : cell.y > 7 ? "key w" : cell.x < 9 ? "key a" : "key s", "wait 1");
            Assert.Equal(cell, Ground.Single(g => g.GetComponent<Object>().Name == "battery").transform.position);
            Take("pill");
            // A poison bat does not take the pill but does start the poison.
            var poisonBat = (Bat)Spawn("poisonbat", 8, 7);
            pm.Go_Tile(new Vector3Int(9, 7), "enemy", poisonBat.gameObject);
            Assert.Null(poisonBat.ItemName);
            Assert.NotNull(Field<System.Collections.IEnumerator>(pm, "poisonCor"));
        }

        [Fact]
        public void ZombieRisesFiveSecondsAfterDyingWithoutASecondAmetis()
        {
            var zombie = Spawn("zombie", 10, 7);
            // Four hits kill the zombie. A second later one ametis lies on the ground, but the
            // zombie stays in the enemy list.
            for (int i = 0; i < 4; i++) Do("key d", "wait 0.5");
            Assert.True(zombie.Die);
            Do("wait 1");
            Assert.Single(Ground);
            Assert.Contains(zombie.gameObject, Enemies);
            // Five seconds after dying it rises with both bars full; killed again, it drops
            // nothing more, so the ground still holds one item.
            Do("wait 4");
            Assert.False(zombie.Die);
            Assert.Equal(new[] { 1f, 1f }, Bars(zombie));
            for (int i = 0; i < 4; i++) Do("key d", "wait 0.5");
            Do("wait 1");
            Assert.True(zombie.Die);
            Assert.Single(Ground);
        }

        [Fact]
        public void MoleFacesThePlayerBurrowsWhenHitAndLeavesHoles()
        {
            var mole = Spawn("mole", 10, 7);
            // After a turn the mole on the right faces left toward the player, shown by flipX.
            Turn();
            Assert.True(mole.GetComponent<SpriteRenderer>().flipX);
            Do("key d");
            Assert.Equal(new[] { 0.5f }, Bars(mole));
            // A hit takes half its bar and miss is set 0.2 s later. After 1.5 s more it has
            // burrowed, leaving a hole on (10,7), with miss cleared and the idle animation back.
            Do("wait 0.2");
            Assert.True(Field<bool>(mole, "miss"));
            Do("wait 1.5");
            var holes = Field<List<GameObject>>(pm, "spawnObject");
            Assert.Equal(new Vector3(10, 7), holes.Single().transform.position);
            Assert.NotEqual(new Vector3(10, 7), mole.transform.position);
            Assert.False(Field<bool>(mole, "miss"));
            Assert.True(mole.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("mole_idle"));
            var at = mole.transform.position;
            // Picks the first side offset whose opposite cell from the mole lies in x 8 to 9 and y
            // 6 to 8. The player walks there and steps toward the mole, and that hit kills it and
            // leaves a second hole.
            var side = new[] { Vector3.zero, new Vector3(1, 0), new Vector3(-1, 0), new Vector3(0, 1), new Vector3(0, -1) }
                .First(d => at.x - d.x <= 9 && at.x - d.x >= 8 && at.y - d.y >= 6 && at.y - d.y <= 8 && d != Vector3.zero);
            WalkTo((int)(at.x - side.x), (int)(at.y - side.y));
            Do(side.x > 0 ? "key d" : side.x < 0 ? "key a" : side.y > 0 ? "key w" : "key s", "wait 1");
            Assert.True(mole.Die);
            Assert.Equal(2, holes.Count);
        }

        [Fact]
        public void WebHoldsThePlayerUntilFiveAlternatingSidePresses()
        {
            // A web left of the player: stepping in holds the player on (8,7), and the up and down
            // presses do not move it.
            pm.Object_Spawn(new Vector3Int(8, 7), "web");
            var web = Field<List<GameObject>>(pm, "spawnObject").Single();
            Do("key a", "key w", "key s");
            Assert.Equal(new Vector3(8, 7), PlayerAt);
            Assert.Contains("stuck in web", host.View());
            // Four alternating d and a presses are not enough; the fifth frees the player, hides
            // the web and lets the next step move.
            Do("key d", "key a", "key d", "key a");
            Assert.Contains("stuck in web", host.View());
            Do("key d");
            Assert.DoesNotContain("stuck in web", host.View());
            Assert.False(web.activeSelf);
            Do("key w");
            Assert.Equal(new Vector3(8, 8), PlayerAt);
        }

        [Fact]
        public void BarsDrainFromTheLastAndHealCarriesOverAndEnemiesKeepApart()
        {
            var queen = Spawn("queenspider", 10, 7);
            // A queen has two bars. Damage of 1.4 empties the last and takes 0.4 from the first,
            // leaving 0.6 and 0; healing 0.7 fills the first by 0.4 and carries 0.3 into the
            // second.
            queen.Attacked(1.4f);
            Assert.Equal(new[] { 0.6f, 0f }, Bars(queen), new FloatNear());
            queen.Hp_Recovery(0.7f);
            Assert.Equal(new[] { 1f, 0.3f }, Bars(queen), new FloatNear());
            var spider = Spawn("spider", 10, 8);
            // An enemy may not move onto another enemy's cell.
            Assert.False(pm.Go_Tile(new Vector3Int(10, 7), "enemy", spider.gameObject));
        }

        /// <summary>
        /// Compares floats within 1e-4. Every value hashes to 0, so two near values are never split
        /// by their hash before Equals sees them.
        /// </summary>
        class FloatNear : IEqualityComparer<float>
        {
            public bool Equals(float a, float b) { return System.Math.Abs(a - b) < 1e-4; }
            public int GetHashCode(float f) { return 0; }
        }
    }
}
