using System.Linq;
using Control;
using Control.Games;
using Games.Marketplace;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// Marketplace: the hand carries each piece of produce on the table to the basket with its
    /// sticker; a sorted table pays coins and brings new produce.
    /// </summary>
    public class MarketplaceTests : PlayTest
    {
        private MarketplaceMain main;
        private CursorMarket cursor;
        private MarketplaceBasket[] baskets;

        [Fact]
        public void ProduceCarriedToItsBasketScoresAndASortedTablePays()
        {
            main = StartGame<MarketplaceMain>(TherapyScenarios.Marketplace, 30, Difficulty.Easy, -1, BuildScene);
            MarketplaceObject[] produce = Produce();
            Assert.True(baskets[0].transform.parent.gameObject.activeSelf);

            foreach (MarketplaceObject piece in produce)
            {
                // Without the force, the piece the cursor touches is taken and follows it.
                MoveTo(piece.transform.position);
                Send(cursor, "OnTriggerStay", piece.GetComponent<Collider>());
                MarketplaceBasket basket = baskets.Single(b => b.produce == piece.produceType);
                MoveTo(basket.transform.position);
                Assert.True(piece.currentlyGrabbed);
                Assert.Equal(cursor.transform.position, piece.transform.position);
                Drop(piece, basket, "Entry");
                Engine.Step();
            }

            Assert.Equal(25 * produce.Length, main.score);
            // A second later the coins fall: 100 more; five seconds on, new produce is on the table.
            RunUntil(() => main.score == 25 * produce.Length + 100, "the coins", 2f);
            RunUntil(() => Produce().Length > 0 && Produce()[0] != produce[0], "the next table", 6f);
            int score = main.score;
            Assert.Equal(score, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Marketplace, (int)Difficulty.Easy, score, 30, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        [Fact]
        public void WithTheForceTheHandSqueezesToTakeAndLetsGoAnywhereOnlyTheRightBasketScores()
        {
            LocationPointer.handMovementScript.forceEnabled = true;
            main = StartGame<MarketplaceMain>(TherapyScenarios.Marketplace, 30, Difficulty.Easy, -1, BuildScene);
            MarketplaceObject piece = Produce()[0];
            MarketplaceBasket right = baskets.Single(b => b.produce == piece.produceType);
            MarketplaceBasket wrong = baskets.First(b => b != right);

            // Touching takes nothing until the hand squeezes.
            MoveTo(piece.transform.position);
            Send(cursor, "OnTriggerStay", piece.GetComponent<Collider>());
            Engine.Step();
            Assert.False(piece.currentlyGrabbed);
            Squeeze();
            Engine.Step(2);
            Assert.True(piece.currentlyGrabbed);

            // Let go over the wrong basket: it falls in, for nothing.
            MoveTo(wrong.transform.position);
            Squeeze(false);
            Engine.Step(2);
            Assert.False(piece.currentlyGrabbed);
            Drop(piece, wrong, "Inside");
            Engine.Step();
            Assert.Equal((false, 0), (piece.inCorrectBasket, main.score));

            // Taken out again and let go over its own basket: 25.
            Squeeze();
            Engine.Step(2);
            MoveTo(right.transform.position);
            Squeeze(false);
            Engine.Step(2);
            Send(piece, "OnTriggerExit", wrong.transform.Find("Inside").GetComponent<Collider>());
            Drop(piece, right, "Inside");
            Engine.Step();
            Assert.Equal((true, 25), (piece.inCorrectBasket, main.score));
            Assert.Empty(Logs.Errors);
        }

        private MarketplaceObject[] Produce() => main.GetComponentsInChildren<MarketplaceObject>();

        /// <summary>The hand moved so the cursor is over the point (x and z), two frames run.</summary>
        private void MoveTo(Vector3 point)
        {
            Hand(point.x, point.z);
            Engine.Step(2);
            Assert.Equal(point.x, cursor.transform.position.x, 0.001f);
            Assert.Equal(point.z, cursor.transform.position.z, 0.001f);
        }

        /// <summary>
        /// What the physics engine reports as the cursor, holding the piece, reaches the basket
        /// (entering its "Entry" trigger: without the force the cursor lets go there) and as the
        /// piece falls into it (staying in its "Inside" trigger).
        /// </summary>
        private void Drop(MarketplaceObject piece, MarketplaceBasket basket, string trigger)
        {
            if (trigger == "Entry")
            {
                Send(cursor, "OnTriggerEnter", basket.transform.Find("Entry").GetComponent<Collider>());
            }
            Send(piece, "OnTriggerStay", basket.transform.Find("Inside").GetComponent<Collider>());
        }

        /// <summary>
        /// The Marketplace scene: the cursor and the hand that shows it, the baskets of each
        /// difficulty (hidden sets), and the controller with the produce and coin prefabs.
        /// </summary>
        private void BuildScene()
        {
            GameObject cursorObject = new GameObject("Cursor");
            cursorObject.transform.position = new Vector3(0f, 0.5f, 0f);
            cursorObject.AddComponent<SphereCollider>().isTrigger = true;
            cursor = Wire(cursorObject.AddComponent<CursorMarket>(), "_gainMultiplier", 1f);
            GameObject hands = new GameObject("Hands");
            Wire(hands.AddComponent<CursorShow>(), "_rightHand", Hidden(hands, "Right"), "_leftHand", Hidden(hands, "Left"),
                "_bothHands", Hidden(hands, "Both")).cursorMarket = cursorObject;

            baskets = Baskets("Easy", 3);
            MarketplaceMain game = GameController<MarketplaceMain>("Marketplace");
            Wire(game, "_easyBaskets", baskets, "_mediumBaskets", Baskets("Medium", 4), "_hardBaskets", Baskets("Hard", 5),
                "_produceObjects", Enumerable.Range(0, 14).Select(i => Engine.Prefab(((ProduceType)i).ToString(), p =>
                {
                    p.tag = "Object";
                    p.AddComponent<Rigidbody>();
                    p.AddComponent<SphereCollider>();
                    p.AddComponent<MarketplaceObject>().produceType = (ProduceType)i;
                })).ToArray(),
                "_coins", Enumerable.Range(0, 3).Select(i => Engine.Prefab("Coin " + i, p => p.AddComponent<Rigidbody>())).ToArray(),
                "_coinDropSound", Sound(game.gameObject, "Coins"), "_correctDropSound", Sound(game.gameObject, "Correct"));
        }

        /// <summary>A hidden set of baskets along the back of the table, each with its sticker and its two triggers.</summary>
        private static MarketplaceBasket[] Baskets(string name, int count)
        {
            GameObject set = new GameObject(name + " Baskets");
            set.SetActive(false);
            Sprite[] stickers = Sprites(14);
            return Enumerable.Range(0, count).Select(i =>
            {
                GameObject basket = Child(set, "Basket " + i);
                basket.transform.position = new Vector3(-0.8f + 1.6f * i / (count - 1), 0f, 0.9f);
                Child(basket, "Entry").AddComponent<SphereCollider>().isTrigger = true;
                Child(basket, "Inside").AddComponent<SphereCollider>().isTrigger = true;
                basket.transform.Find("Entry").gameObject.tag = "E1";
                basket.transform.Find("Inside").gameObject.tag = "L1";
                return Wire(basket.AddComponent<MarketplaceBasket>(), "_produceTextures", stickers,
                    "_sticker", Ui<SpriteRenderer>(basket, "Sticker"));
            }).ToArray();
        }

        private static AudioSource Sound(GameObject owner, string name)
        {
            AudioSource source = Child(owner, name).AddComponent<AudioSource>();
            source.clip = Clip(name);
            return source;
        }
    }
}
