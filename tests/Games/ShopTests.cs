using System.Linq;
using Control.Games;
using Games.Shop;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;
using ShopCursor = Games.Shop.Cursor;

namespace Tests.Games
{
    /// <summary>
    /// Shop: the phone shows one listed item at a time and the cart stops at its shelf; the
    /// hand takes it with the cursor and lets it go over the cart (unimanual: no squeeze). An item
    /// in the cart scores, one on the floor does not; after the list the cart rolls to the
    /// checkout and a new list is set out.
    /// </summary>
    public class ShopTests : PlayTest
    {
        /// <summary>The cursor's gain: hand position -1..1 to world units.</summary>
        private const float Gain = 1.4f;

        private ShopMain main;
        private ShopCursor cursor;
        private GameObject cart, release, floor, items;

        [Fact]
        public void ListedItemsInTheCartScoreThenCheckoutAndANewListAndTheRoundIsSaved()
        {
            main = StartGame<ShopMain>(TherapyScenarios.Shop, 60, Difficulty.Easy, -1, BuildScene);

            // Easy lists 8 items; the first lands on the floor, the other seven in the cart.
            for (int i = 0; i < 8; i++)
            {
                ObjectScript item = Listed();
                Assert.Same(main.phoneSprites[item.objectType], main.phoneObj.GetComponentInChildren<SpriteRenderer>().sprite);
                RunUntil(() => cart.transform.position.z >= item.transform.position.z - 0.01f, "the cart at the item's shelf", 10f);
                Reach(item.transform.position);
                Send(cursor, "OnTriggerEnter", item.GetComponent<Collider>());
                Reach(release.transform.position);
                Assert.Equal(cursor.transform.position, item.transform.position);
                Send(cursor, "OnTriggerStay", release.GetComponent<Collider>());
                Engine.Step();
                // Where physics lets it fall.
                Send(item, "OnTriggerStay", (i == 0 ? floor : cart).GetComponent<Collider>());
                Engine.Step();
                Assert.Equal(10 * i, main.score);
            }
            Assert.Same(main.phoneCheckout, main.phoneObj.GetComponentInChildren<SpriteRenderer>().sprite);
            Assert.Equal(70, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);

            // The cart rolls on to the checkout; the next list follows.
            RunUntil(() => cart.transform.position.z > 4.9f, "the cart at the checkout", 15f);
            RunUntil(() => Listed() != null, "the next list", 3f);
            Assert.Same(main.phoneSprites[Listed().objectType], main.phoneObj.GetComponentInChildren<SpriteRenderer>().sprite);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Shop, (int)Difficulty.Easy, 70, 60, 60, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.TimePlayed, session.SetTime, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        /// <summary>The listed item the phone shows: the one that can be taken.</summary>
        private ObjectScript Listed() => items.GetComponentsInChildren<ObjectScript>().SingleOrDefault(o => o != null && o.canBeGrasped);

        /// <summary>Moves the hand until the cursor, which rides on the cart, is at the point.</summary>
        private void Reach(Vector3 point)
        {
            Hand(point.x / Gain, point.y / Gain);
            Engine.Step(2);
            Assert.True(Vector3.Distance(point, cursor.transform.position) < 0.02f);
        }

        /// <summary>
        /// The Shop scene: the shelves' parent, the cart with the cursor, its checkout capsule and
        /// the release zone over it, the phone, the floor, and the controller with a basket and
        /// the 23 product prefabs and their phone pictures.
        /// </summary>
        private void BuildScene()
        {
            GameObject basket = Engine.Prefab("Basket", p => p.AddComponent<MeshRenderer>());
            items = new GameObject("Shop Items");
            floor = new GameObject("Floor") { tag = "Floor" };
            floor.AddComponent<SphereCollider>();

            cart = new GameObject("Cart") { tag = "Cart" };
            cart.transform.position = new Vector3(0f, -0.9f, -6f);
            cart.AddComponent<Rigidbody>().isKinematic = true;
            cart.AddComponent<SphereCollider>().isTrigger = true;
            GameObject cursorObject = Child(cart, "Cursor");
            cursorObject.AddComponent<SphereCollider>().isTrigger = true;
            cursorObject.AddComponent<AudioSource>();
            cursor = cursorObject.AddComponent<ShopCursor>();
            Fields.Set(cursor, "shopItems", items);
            GameObject capsule = Hidden(cart, "Cursor Capsule");
            capsule.AddComponent<SphereCollider>();
            release = Child(cart, "Release Zone");
            release.tag = "UniRelease";
            release.transform.localPosition = new Vector3(0f, 0.6f, 0f);
            release.AddComponent<SphereCollider>().isTrigger = true;
            GameObject phone = new GameObject("Phone");
            Ui<SpriteRenderer>(phone, "Screen");

            ShopMain game = GameController<ShopMain>("Shop");
            game.gameObject.AddComponent<AudioSource>();
            MoveCart move = cart.AddComponent<MoveCart>();
            move.Cursor = cursorObject;
            move.CursorCapsule = capsule;
            Wire(move, "_startingPosition", Child(cart, "Start").transform, "_mainScript", game);

            game.shopItems = items;
            game.basketPrefab = basket;
            game.cartObj = cart;
            game.phoneObj = phone;
            game.uniReleaseObj = release;
            game.phoneSprites = Sprites(23);
            game.phoneCheckout = Sprites(1)[0];
            game.mainMixerGroup = MixerGroup();
            foreach (string product in new[] { "avocado", "carrot", "eggplant", "gapple", "kaki", "paprika", "peach", "pear", "potato", "rapple",
                "tangerine", "tomato", "watermelon", "zucchini", "beans", "cereal", "eggs", "fluor", "jam", "juice", "milk", "pasta", "chips" })
            {
                Fields.Set(game, product + "Prefab", Engine.Prefab(product, p =>
                {
                    p.tag = "Object";
                    p.AddComponent<MeshRenderer>();
                    p.AddComponent<Rigidbody>();
                    p.AddComponent<SphereCollider>();
                    p.AddComponent<ObjectScript>();
                }));
            }
        }
    }
}
