using System.Linq;
using Control;
using Control.Games;
using Games.FruitPicker;
using Tests.Support;
using UnityEngine;
using UnityEngine.Audio;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// FruitPicker: the hand takes each fruit off the tree (a touch, or a squeeze where the
    /// force is on) and carries it to the basket; a cleared tree brings the next level.
    /// </summary>
    public class FruitPickerTests : PlayTest
    {
        /// <summary>The cursor's gain: hand position -1..1 to world units.</summary>
        private const float Gain = 1.2f;

        private static readonly AudioMixerGroup Mixer = MixerGroup();

        private FruitPickerMain main;
        private CursorFPScript cursor;
        private CrowScript crow;

        [Fact]
        public void FruitCarriedToTheBasketScoresAndAClearedTreeBringsTheNextLevel()
        {
            main = StartGame<FruitPickerMain>(TherapyScenarios.FruitPicker, 30, Difficulty.Easy, -1, BuildScene);
            FruitScript[] fruits = Fruits();
            GameObject basket = main.Baskets.Single(b => b.activeSelf);

            foreach (FruitScript fruit in fruits)
            {
                MoveTo(fruit.transform.position);
                // The cursor touches the fruit: without the force it takes it at once.
                Send(cursor, "OnTriggerStay", fruit.GetComponent<Collider>());
                Assert.Equal(1, fruit.state);
                MoveTo(basket.transform.position);
                Assert.Equal(cursor.transform.position.x, fruit.transform.position.x, 0.001f);
                // Over the basket the cursor lets go and the fruit, falling, touches the basket.
                Send(cursor, "OnTriggerStay", basket.GetComponent<Collider>());
                Send(fruit, "OnTriggerStay", basket.GetComponent<Collider>());
                Engine.Step();
            }

            int score = 25 * fruits.Length + 75;
            Assert.Equal(score, main.score);
            Assert.Equal(score, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);
            // Two seconds later the next level's fruit hangs on a tree.
            RunUntil(() => Fruits().Length > 0 && Fruits()[0] != fruits[0], "the next level", 5f);
            Assert.All(Fruits(), f => Assert.Equal(0, f.state));

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.FruitPicker, (int)Difficulty.Easy, score, 30, 30, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.TimePlayed, session.SetTime, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        [Fact]
        public void ASqueezedFruitTheCrowStealsScoresNothingAndOneLetGoOverTheBasketScores()
        {
            LocationPointer.handMovementScript.forceEnabled = true;
            main = StartGame<FruitPickerMain>(TherapyScenarios.FruitPicker, 30, Difficulty.Medium, -1, BuildScene);
            FruitScript[] fruits = Fruits();
            GameObject basket = main.Baskets.Single(b => b.activeSelf);

            // With the force on, a touch takes nothing; a squeeze does.
            MoveTo(fruits[0].transform.position);
            Send(cursor, "OnTriggerStay", fruits[0].GetComponent<Collider>());
            Assert.Equal(0, fruits[0].state);
            Squeeze();
            Engine.Step(2);
            Send(cursor, "OnTriggerStay", fruits[0].GetComponent<Collider>());
            Assert.Equal(1, fruits[0].state);

            // The crow, out after its 5 s wait, flies at the fruit in the hand and takes it.
            RunUntil(() => crow.target == fruits[0].gameObject
                && Vector3.Distance(crow.transform.position, fruits[0].transform.position) < 0.2f, "the crow", 20f);
            Send(crow, "OnTriggerEnter", fruits[0].GetComponent<Collider>());
            Assert.Equal((4, null), (fruits[0].state, cursor.GetGraspedObject()));
            Engine.Step();
            Assert.Equal(crow.transform.position.x + 0.05f, fruits[0].transform.position.x, 0.001f);

            // The next fruit, squeezed and let go over the basket, falls into it: 25.
            MoveTo(fruits[1].transform.position);
            Send(cursor, "OnTriggerStay", fruits[1].GetComponent<Collider>());
            MoveTo(basket.transform.position);
            Squeeze(false);
            Engine.Step(2);
            Send(cursor, "OnTriggerStay", basket.GetComponent<Collider>());
            Assert.Null(cursor.GetGraspedObject());
            Send(fruits[1], "OnTriggerStay", basket.GetComponent<Collider>());
            Engine.Step();
            Assert.Equal(25, main.score);
            Assert.Empty(Logs.Errors);
        }

        /// <summary>The fruit of the level on the tree, under the game's object.</summary>
        private FruitScript[] Fruits() => main.GetComponentsInChildren<FruitScript>();

        /// <summary>
        /// The hand moved so the cursor is over the point (x and y; at the edge of its range for
        /// fruit beyond it, which the cursor's collider still reaches), one frame run.
        /// </summary>
        private void MoveTo(Vector3 point)
        {
            Hand(point.x / Gain, point.y / Gain);
            Engine.Step();
            Assert.Equal(Mathf.Clamp(point.x, -Gain, Gain), cursor.transform.position.x, 0.001f);
            Assert.Equal(point.y, cursor.transform.position.y, 0.001f);
        }

        /// <summary>
        /// The FruitPicker scene: the backgrounds, trees and baskets the levels choose from, the
        /// crow, the cursor and the controller with the three fruit prefabs.
        /// </summary>
        private void BuildScene()
        {
            GameObject cursorObject = new GameObject("Cursor");
            cursorObject.AddComponent<SphereCollider>().isTrigger = true;
            cursor = cursorObject.AddComponent<CursorFPScript>();
            GameObject crowObject = new GameObject("Crow");
            crowObject.AddComponent<SphereCollider>().isTrigger = true;
            crow = crowObject.AddComponent<CrowScript>();
            crow.cursorScript = cursor;
            crow.mainMixerGroup = Mixer;
            cursor.Crow = crowObject;

            FruitPickerMain game = GameController<FruitPickerMain>("FruitPicker");
            game.RedApplePrefab = Fruit("Red Apple");
            game.GreenApplePrefab = Fruit("Green Apple");
            game.TangerinePrefab = Fruit("Tangerine");
            game.Crow = crowObject;
            game.mainMixerGroup = Mixer;
            game.Backgrounds = Objects("Background", 6, -10f);
            game.Trees = Objects("Tree", 5, 0f);
            game.Baskets = Objects("Basket", 3, -1f);
            foreach (GameObject basket in game.Baskets)
            {
                basket.tag = "Basket";
                basket.AddComponent<SphereCollider>().isTrigger = true;
            }
        }

        private static GameObject Fruit(string name)
        {
            return Engine.Prefab(name, p =>
            {
                p.tag = "Fruit";
                p.AddComponent<Rigidbody>().useGravity = false;
                p.AddComponent<SphereCollider>().isTrigger = true;
                FruitScript fruit = p.AddComponent<FruitScript>();
                fruit.mainMixerGroup = Mixer;
                fruit.pickSound = Clip("Pick");
                fruit.releaseSound = Clip("Release");
            });
        }

        private static GameObject[] Objects(string name, int count, float y)
        {
            return Enumerable.Range(1, count).Select(i =>
            {
                GameObject go = new GameObject(name + " " + i);
                go.transform.position = new Vector3(0f, y, 0f);
                return go;
            }).ToArray();
        }
    }
}
