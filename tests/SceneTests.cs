/*
 * Drives the game's scenes through text commands sent to the host ("scene", "type", "press",
 * "wait", "dropdown") and checks the host's text view or engine objects read by reflection with
 * Field. Each test gets a fresh host from World, and its Dispose fails the test if the engine
 * recorded any error. Waits add up, so timing checks split a threshold into two waits to prove the
 * state just before it and just after it.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SceneTests : World
    {
        [Fact]
        public void DigitValidatorKeepsDigitsAndRefusesOthers()
        {
            Do("scene Samples", "type digits 4a2");
            // The letter in "4a2" is dropped and the two digits are kept.
            Assert.Contains("digits: 42", host.View());
            string text = "";
            int pos = 0;
            // Calling the validator directly shows how a refusal looks: character 0 is returned
            // and the caret position stays where it was.
            Assert.Equal((char)0, new TMP_DigitValidator().Validate(ref text, ref pos, 'x'));
            Assert.Equal(0, pos);
        }

        [Fact]
        public void PhoneValidatorFormatsTenDigits()
        {
            Do("scene Samples", "type phone 1234567890");
            Assert.Contains("phone: (123) 456-7890", host.View());
        }

        [Fact]
        public void DropdownSampleShowsBothValuesOrTheError()
        {
            Do("scene Samples", "dropdown 2 3");
            // Both chosen values appear after the separator, in the order they were given.
            Assert.Contains("text: Selected values: | 2 - 3", host.View());
            // A second value of -1 counts as no selection and gives the error text instead.
            Do("dropdown 2 -1");
            Assert.Contains("text: Error: Please make a selection", host.View());
        }

        [Fact]
        public void TitleShowsWebtoonThenSkipAfterFiveSeconds()
        {
            Do("press start");
            Assert.Contains("webtoon shown  skip hidden", host.View());
            // The host returns a non-null result when a command cannot be carried out, so the
            // hidden skip button refuses the press; Do would have failed the test here.
            Assert.NotNull(host.Do("press skip"));
            // Together the 4.8 and 0.2 second waits make 5 seconds, bracketing the moment skip
            // appears.
            Do("wait 4.8");
            Assert.Contains("skip hidden", host.View());
            Do("wait 0.2");
            Assert.Contains("skip shown", host.View());
        }

        [Fact]
        public void SkipLoadsTheTutorialFloorBehindTheLoadingScreen()
        {
            Do("press start", "wait 5", "press skip");
            var gm = Singleton<GameManager>.Instance;
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.True(gm.LoadingPage);
            // While the loading page is up, exactly one of the tips is active.
            Assert.Single(Field<GameObject[]>(gm, "loadingTip"), t => t.activeSelf);
            // The loading page is still up 6.8 seconds after skip and gone by 7.1.
            Do("wait 6.8");
            Assert.True(gm.LoadingPage);
            Do("wait 0.3");
            Assert.False(gm.LoadingPage);
            Assert.DoesNotContain(Field<GameObject[]>(gm, "loadingTip"), t => t.activeSelf);
            var player = Field<GameObject>(host.Play, "spawnPlayer");
            Assert.True(player.activeSelf);
            // The first floor of the tutorial places the player at (-5, -1).
            Assert.Equal(new Vector3(-5, -1, 0), player.transform.position);
            Assert.True(gm.Tutorial);
        }

        [Fact]
        public void ExitQuits()
        {
            Do("press exit");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void EffectPlaysTheParticleSystemsInTurnAndWraps()
        {
            var effects = Field<ParticleSystem[]>(Object.FindObjectOfType<UIEffect>(), "breakEffect");
            // Each press plays only the next system, and after the third it wraps back to the
            // first.
            foreach (var expected in new[] { 0, 1, 2, 0 })
            {
                Do("wait 1", "press effect");
                // Only one of the three systems may be playing, and it must be the expected one.
                Assert.Equal(new[] { expected }, Enumerable.Range(0, 3).Where(i => effects[i].isPlaying));
            }
        }

        [Fact]
        public void EndSceneFadesItsBlindThenTitleReturnsToStart()
        {
            Singleton<GameManager>.Instance.Ready_Loading();
            Do("scene End");
            var blind = GameObject.FindObjectOfType<EndManager>();
            var image = Field<GameObject>(blind, "blindPanel").GetComponent<Image>();
            // At 8.9 seconds the blind is fully opaque, and by 12.9 it has faded to zero alpha or
            // below.
            Do("wait 8.9");
            Assert.Equal(1f, image.color.a);
            Do("wait 4");
            Assert.True(image.color.a <= 0);
            Assert.Contains("title hidden", host.View());
            Do("wait 2");
            Do("press title", "wait 0.1");
            Assert.Equal("Start", SceneManager.GetActiveScene().name);
            // The Start scene's own managers give way to the ones kept from the first load.
            Assert.Single(Object.FindObjectsOfType<PoolManager>());
            Assert.Single(Object.FindObjectsOfType<GameManager>());
        }
    }
}
