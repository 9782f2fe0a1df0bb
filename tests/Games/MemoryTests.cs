using System.Linq;
using Control.Games;
using Games.Memory;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// Memory: after the preview the hand moves the cursor onto a card and rests there until it
    /// turns over; two equal cards score and go, two different ones turn back, a cleared board
    /// pays a bonus and the next board is dealt.
    /// </summary>
    public class MemoryTests : PlayTest
    {
        /// <summary>The game's cursor gain: hand position -1..1 to world units.</summary>
        private const float Gain = 1.2f;

        private MemoryMain main;
        private GameObject cursor;

        [Fact]
        public void PairsScoreAClearedBoardPaysABonusAndTheRoundIsSaved()
        {
            main = StartGame<MemoryMain>(TherapyScenarios.Memory, 90, Difficulty.Easy, 1, BuildScene);
            RunUntil(() => cursor.GetComponent<Collider2D>().enabled, "the preview to end");
            MemoryCard[] cards = Cards();
            Assert.Equal(8, cards.Length);
            Assert.All(cards.GroupBy(c => c.getIndex()), pair => Assert.Equal(2, pair.Count()));
            Assert.DoesNotContain(cards, c => c.isShowed());
            // Each pair shows its own picture of the second setting's theme 1, the numbers.
            Sprite[] faces = cards.Select(c => Fields.Get<Sprite[]>(c, "cardSprite")[1]).ToArray();
            Assert.Equal(4, faces.Distinct().Count());
            Assert.All(faces, face => Assert.Contains(face, main.numberSprites));

            // Two different cards turn back and score nothing.
            MemoryCard first = cards[0];
            MemoryCard other = cards.First(c => c.getIndex() != first.getIndex());
            Turn(first);
            Turn(other);
            RunUntil(() => main.isCheckingCards, "the two cards to be compared", 1f);
            RunUntil(() => !main.isCheckingCards, "the two cards to turn back", 5f);
            Assert.False(first.isShowed() || other.isShowed());
            Assert.Equal(0, main.score);

            // Every pair scores 50; the cleared board 100 more, and a new board is dealt.
            foreach (var pair in cards.GroupBy(c => c.getIndex()))
            {
                int score = main.score;
                Turn(pair.First());
                Turn(pair.Last());
                RunUntil(() => main.score > score, "the pair to score", 5f);
                RunUntil(() => !main.isCheckingCards, "the pair to go", 5f);
            }
            RunUntil(() => main.score > 4 * 50, "the board's bonus", 1f);
            Assert.Equal(4 * 50 + 100, main.score);
            Assert.Equal(main.score, (int)main.GetComponentInChildren<GameUI>().gameOverlay.score);
            RunUntil(() => Cards().Length == 8, "the next board", 5f);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Memory, (int)Difficulty.Easy, 300, 90, 90, 1),
                (session.ScenarioId, session.Difficulty, session.Score, session.TimePlayed, session.SetTime, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        private MemoryCard[] Cards() => main.GetComponentsInChildren<MemoryCard>().Where(c => c != null).ToArray();

        /// <summary>
        /// Moves the hand so the cursor covers the card, rests there (the contact the physics engine
        /// would report) until the card shows its face, and leaves.
        /// </summary>
        private void Turn(MemoryCard card)
        {
            CursorTo(cursor.transform, card.transform.position, Gain);
            Collider2D touch = cursor.GetComponent<Collider2D>();
            Send(card, "OnTriggerEnter2D", touch);
            RunUntil(() => card.isShowed(), "the card to turn", 5f);
            Send(card, "OnTriggerExit2D", touch);
        }

        /// <summary>
        /// The Memory scene: the cursor with its collider, and the controller with the card prefab
        /// (sprite, loading bar) and the nine sprite sets.
        /// </summary>
        private void BuildScene()
        {
            GameObject cardPrefab = Engine.Prefab("Card", p =>
            {
                MemoryCard card = p.AddComponent<MemoryCard>();
                p.AddComponent<BoxCollider2D>();
                Wire(card, "image", Ui<SpriteRenderer>(p, "Image"), "loadingBar", Child(p, "Loading Bar"));
            });
            cursor = new GameObject("Cursor");
            cursor.AddComponent<SpriteRenderer>();
            cursor.AddComponent<CircleCollider2D>();

            MemoryMain game = GameController<MemoryMain>("Memory");
            game.gameObject.AddComponent<AudioSource>();
            game.cursor = cursor;
            game.cardPrefab = cardPrefab;
            game.backSprite = Sprites(1)[0];
            foreach (string clip in new[] { "correctClip", "incorrectClip", "startClip", "cardTurnClip", "boardCompleteClip" })
            {
                Fields.Set(game, clip, Clip(clip));
            }
            foreach (string set in new[] { "number", "color", "alphabet", "music", "shapes", "traffic", "carBrands1", "carBrands2", "carBrands3" })
            {
                Fields.Set(game, set + "Sprites", Sprites(8));
            }
        }
    }
}
