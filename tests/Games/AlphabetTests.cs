using System.Linq;
using Control.Games;
using Games.Alphabet;
using Tests.Support;
using UnityEngine;
using UnityStandIn;
using WebApi;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Games
{
    /// <summary>
    /// Alphabet: the hand traces a letter segment by segment, from its start zone (tag P#)
    /// along its line (L#) to its end (E#); each segment but the last scores 25, the letter 100.
    /// </summary>
    public class AlphabetTests : PlayTest
    {
        /// <summary>The cursor's gain: hand position -1..1 to world units.</summary>
        private const float Gain = 1.5f;

        private AlphabetMain main;
        private CursorScript cursor;
        private LineRenderer[] lines;

        [Fact]
        public void TracedLettersScoreAndTheRoundIsSaved()
        {
            main = StartGame<AlphabetMain>(TherapyScenarios.Alphabet, 40, Difficulty.Medium, -1, BuildScene);
            GameObject first = Letter();

            // Leaving the line halfway drops the segment: its end then scores nothing.
            Trace(first, 1, leaveHalfway: true);
            Assert.Equal(0, main.score);
            Assert.Equal(0, lines[0].positionCount);

            Trace(first, 1);
            Assert.Equal(25, main.score);
            // The drawn line, smoothed, runs from the segment's start to its end.
            Assert.Equal(Zone(first, "P1").position, lines[0].GetPosition(0));
            Assert.Equal(Zone(first, "E1").position, lines[0].GetPosition(lines[0].positionCount - 1));
            Trace(first, 2);
            Engine.Step();
            Assert.Equal(125, main.score);

            // Two seconds later the other letter.
            RunUntil(() => Letter() != first && Letter() != null, "the next letter", 3f);
            GameObject second = Letter();
            Assert.NotEqual(first.name, second.name);
            Assert.Equal(0, lines[0].positionCount);
            Trace(second, 1);
            Trace(second, 2);
            Engine.Step();
            Assert.Equal(250, main.score);
            Assert.Equal(250f, main.GetComponentInChildren<GameUI>().gameOverlay.score);

            TherapySessionRow session = EndRound();
            Assert.Equal(((int)TherapyScenarios.Alphabet, (int)Difficulty.Medium, 250, 40, 40, -1),
                (session.ScenarioId, session.Difficulty, session.Score, session.SetTime, session.TimePlayed, session.SecondSetting));
            Assert.Empty(Logs.Errors);
        }

        private GameObject Letter() => Fields.Get<GameObject>(main, "_currentLetter");

        /// <summary>A zone of the letter's shown (Medium) version, by tag.</summary>
        private static Transform Zone(GameObject letter, string tag)
        {
            Transform version = letter.transform.GetChild((int)Difficulty.Medium);
            Assert.True(version.gameObject.activeSelf);
            return version.GetComponentsInChildren<Transform>().Single(t => t.CompareTag(tag));
        }

        /// <summary>
        /// Moves the hand from the segment's start to its end in ten steps, reporting the contacts
        /// physics would: staying on the start zone and on the line, entering the end zone. With
        /// leaveHalfway the hand leaves the line sideways in the middle and comes back at the end.
        /// </summary>
        private void Trace(GameObject letter, int segment, bool leaveHalfway = false)
        {
            Collider2D start = Zone(letter, "P" + segment).GetComponent<Collider2D>();
            Collider2D line = Zone(letter, "L" + segment).GetComponent<Collider2D>();
            Collider2D end = Zone(letter, "E" + segment).GetComponent<Collider2D>();
            Vector3 from = start.transform.position, to = end.transform.position;
            for (int i = 0; i <= 10; i++)
            {
                bool leave = leaveHalfway && i == 5;
                Vector3 at = Vector3.Lerp(from, to, i / 10f) + (leave ? new Vector3(to.y - from.y, from.x - to.x, 0f).normalized * 0.5f : Vector3.zero);
                CursorTo(cursor, at, Gain, within: 0.01f);
                if (i == 0)
                {
                    Send(cursor, "OnTriggerStay2D", start);
                }
                Send(cursor, leave ? "OnTriggerExit2D" : "OnTriggerStay2D", line);
            }
            Send(cursor, "OnTriggerEnter2D", end);
        }

        /// <summary>
        /// The Alphabet scene: the controller with two letter prefabs (an L and a V, two segments
        /// each), the letters' holder, and the cursor with its four line renderers and start and
        /// end marks.
        /// </summary>
        private void BuildScene()
        {
            GameObject l = LetterPrefab("L", new Vector2(-1f, 1.2f), new Vector2(-1f, -1.2f), new Vector2(1f, -1.2f));
            GameObject v = LetterPrefab("V", new Vector2(-1f, 1.2f), new Vector2(0f, -1.2f), new Vector2(1f, 1.2f));
            GameObject holder = new GameObject("Letters");

            GameObject cursorObject = new GameObject("Cursor");
            cursorObject.AddComponent<CircleCollider2D>().radius = 0.1f;
            cursor = cursorObject.AddComponent<CursorScript>();
            lines = new LineRenderer[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject line = Child(cursorObject, "Line " + i);
                lines[i] = line.AddComponent<LineRenderer>();
                cursor.R[i] = line;
                cursor.StartP[i] = Child(cursorObject, "Start " + i);
                cursor.EndP[i] = Child(cursorObject, "End " + i);
            }

            AlphabetMain game = GameController<AlphabetMain>("Alphabet");
            game.gameObject.AddComponent<AudioSource>();
            game.letters = new[] { l, v };
            game.cursor = cursorObject;
            game.correctClip = Clip("Correct");
            game.segmentComplete = Clip("Segment");
            game.mainMixerGroup = MixerGroup();
            Wire(game, "_lettersHolder", holder);
            cursor.MainScript = game.gameObject;
        }

        /// <summary>
        /// A letter of two strokes a-b and b-c: three hidden versions (Easy, Medium, Hard), each
        /// with the trigger zones P1, L1, E1 and P2, L2, E2.
        /// </summary>
        private static GameObject LetterPrefab(string name, Vector2 a, Vector2 b, Vector2 c)
        {
            return Engine.Prefab(name, letter =>
            {
                letter.AddComponent<LetterScript>().segments = 2;
                foreach (Difficulty difficulty in new[] { Difficulty.Easy, Difficulty.Medium, Difficulty.Hard })
                {
                    GameObject version = Hidden(letter, difficulty.ToString());
                    Stroke(version, 1, a, b);
                    Stroke(version, 2, b, c);
                }
            });
        }

        private static void Stroke(GameObject version, int segment, Vector2 from, Vector2 to)
        {
            Zone(version, "P" + segment, from, new Vector2(0.3f, 0.3f));
            GameObject line = Zone(version, "L" + segment, (from + to) / 2f, new Vector2((to - from).magnitude + 0.3f, 0.3f));
            line.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg);
            Zone(version, "E" + segment, to, new Vector2(0.3f, 0.3f));
        }

        private static GameObject Zone(GameObject version, string tag, Vector2 at, Vector2 size)
        {
            GameObject zone = Child(version, tag);
            zone.tag = tag;
            zone.transform.localPosition = at;
            BoxCollider2D box = zone.AddComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = true;
            return zone;
        }
    }
}
