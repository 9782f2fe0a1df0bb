using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assessmnets.Reaching;
using Control;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStandIn;
using Xunit;
using static Tests.Support.MenuFixture;

namespace Tests.Support
{
    /// <summary>
    /// Base of the reaching-family assessment tests (Reaching, Rapid baseline, Precision and motor
    /// control, Bimanual synergy, Functional speed and reaction): the program online as PlayTest
    /// leaves it; the assessment's scene as it holds it (camera, cursor, the controller with its
    /// centre, eight target places, target prefab, setup panels, cards and buttons), opened from
    /// its card as AssessmentTest opens it; a patient's reaches driven from device frames, with the
    /// trigger contacts the physics engine would report between the cursor and the centre or target.
    /// </summary>
    public abstract class ReachingTest : AssessmentTest
    {
        /// <summary>The cursor's scaleModifier: hand position -1..1 to world units.</summary>
        private const float Scale = 5f;
        /// <summary>The target collider's radius, the one the scores read.</summary>
        private const float TargetRadius = 0.5f;
        /// <summary>Distance of the eight target places from the centre.</summary>
        private const float Distance = 3f;
        private const float PlayerRadius = 0.2f;
        /// <summary>A reach bows sideways by this much halfway, so its path is longer than the straight line.</summary>
        private const float Bow = 2f;
        /// <summary>Frames of each leg of a reach (centre to the bow point, bow point to the target).</summary>
        private const int LegFrames = 60;
        private const double Tolerance = 2e-3;

        protected AbstractReachingController Controller;
        protected GameObject Centre, FinalResult;
        protected Button FinishButton;
        protected AbstractParametersCard FinalCard;
        private GameObject player;
        private Button startButton;
        private readonly List<GameObject> setups = new List<GameObject>();
        private readonly HashSet<Collider2D> touching = new HashSet<Collider2D>();
        private float centreTouched;

        /// <summary>One reach as the patient made it, with the cursor positions of its frames.</summary>
        protected sealed class Reach
        {
            public Vector2 Start, Target;
            /// <summary>Length of the bowed path: centre, bow point, the point inside the target where the hand stops.</summary>
            public float Path;
            /// <summary>Cursor positions of the frames from the target's appearance to its report.</summary>
            public readonly List<Vector2> Samples = new List<Vector2>();
            /// <summary>Seconds from touching the centre to the target's appearance.</summary>
            public float Wait;
            public float TargetScale;
            public bool Missed;
        }

        /// <summary>
        /// Opens the assessment from its card (AssessmentTest.StartAssessment) with its scene: the
        /// common objects, then wire adds the controller's own; returns once a setup panel shows.
        /// </summary>
        protected T StartAssessment<T>(global::Assessments assessment, Action<T, GameObject> wire) where T : AbstractReachingController
        {
            StartAssessment(assessment, () => BuildScene(wire));
            Hold(Vector2.zero, () => setups.Any(s => s.activeSelf), 1f, "a setup panel");
            return (T)Controller;
        }

        /// <summary>
        /// Opens one of the single-stage assessments: its setup panel (in the named field), and a
        /// results panel with the controller's own card and a Finish button wired to its
        /// ButtonFinishAssessment.
        /// </summary>
        protected T StartSingleStage<T>(global::Assessments assessment, string setupField) where T : AbstractReachingController
        {
            return StartAssessment<T>(assessment, (controller, canvas) =>
            {
                FinalCard = Card(typeof(T).GetField("_finalParametersCard", BindingFlags.Instance | BindingFlags.NonPublic).FieldType, FinalResult);
                FinishButton = Ui<Button>(FinalResult, "Finish");
                FinishButton.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), controller, "ButtonFinishAssessment"));
                Wire(controller, setupField, SetupPanel(canvas, setupField), "_finalParametersCard", FinalCard,
                    "_discardButton", Ui<Button>(FinalResult, "Discard"));
            });
        }

        /// <summary>The shown setup panel's Continue, then the Start button: the countdown runs.</summary>
        protected void StartStage()
        {
            GameObject setup = setups.Single(s => s.activeSelf);
            setup.GetComponentInChildren<Button>().onClick.Invoke();
            Assert.False(setup.activeSelf);
            startButton.onClick.Invoke();
        }

        /// <summary>
        /// A round of eight reaches, the last missed ones left to run out at the centre; returns once
        /// the results panel shows.
        /// </summary>
        protected List<Reach> Round(int missed = 0)
        {
            List<Reach> reaches = new List<Reach>();
            for (int i = 0; i < 8; i++)
            {
                reaches.Add(NextReach(i >= 8 - missed));
            }
            Hold(Centre.transform.position, () => FinalResult.activeSelf, 5f, "the results panel");
            return reaches;
        }

        /// <summary>
        /// Waits at the centre for the next target, then moves the hand to it over frames: one frame
        /// still, 60 frames to a point bowed sideways, 60 frames on to just inside the target's edge,
        /// where it stays until the target reports the reach; then 30 frames back to the centre.
        /// </summary>
        private Reach NextReach(bool miss)
        {
            Vector2 centre = Centre.transform.position;
            TargetScript target = null;
            Hold(centre, () => !Centre.activeSelf && (target = Controller.GetComponentInChildren<TargetScript>()) != null, 10f, "the next target");
            Reach reach = new Reach
            {
                Start = centre, Target = target.transform.position, Wait = Time.time - centreTouched,
                TargetScale = target.transform.localScale.x, Missed = miss
            };
            if (miss)
            {
                Hold(centre, () => Centre.activeSelf, 11f, "the target to run out");
                return reach;
            }
            Vector2 to = reach.Target, along = (to - centre).normalized;
            Vector2 bow = (centre + to) / 2 + new Vector2(-along.y, along.x) * Bow;
            Vector2 end = to + (bow - to).normalized * (PlayerRadius + target.GetComponent<Collider2D>().bounds.extents.x - 0.01f);
            reach.Path = (bow - centre).magnitude + (end - bow).magnitude;
            Move(centre, centre, 1, reach.Samples);
            Move(centre, bow, LegFrames, reach.Samples);
            Move(bow, end, LegFrames, reach.Samples);
            Hold(end, () => Centre.activeSelf, 3f, "the reach to be taken", reach.Samples);
            Move(end, centre, 30, null);
            return reach;
        }

        /// <summary>
        /// Checks a saved average against the reaches driven: the hold inside the target and the
        /// movement time (from the target's appearance, 10 s for a missed one) within a frame of the
        /// frames taken; performance, optimality, velocity and deviation by their formulas from the
        /// driven path and samples, 0 for a missed reach; smoothness within 0..10; the support saved;
        /// MQI the mean of the six scores with the support the arm ratio gave.
        /// </summary>
        protected static void AssertScores(ReachingEstimation saved, List<Reach> reaches, float stay, float support, float measuredSupport)
        {
            List<Reach> reached = reaches.Where(r => !r.Missed).ToList();
            int frames = reached[0].Samples.Count;
            float dt = Engine.FrameTime;
            Assert.All(reached, r => Assert.Equal(frames, r.Samples.Count));
            Assert.InRange((frames - 2 * LegFrames - 1) * dt, stay - 1e-3f, stay + dt + 1e-3f);
            double time = (saved.movementTime * reaches.Count - 10.0 * (reaches.Count - reached.Count)) / reached.Count;
            Assert.InRange(time, (frames - 1) * dt - 1e-3, frames * dt + 1e-3);

            double Mean(Func<Reach, double> score) => reached.Sum(score) / reaches.Count;
            Assert.Equal(Mean(r => Math.Min(10, 5 * Math.Log2(r.Path / TargetRadius + 1) / (time * time))), saved.performance, Tolerance);
            Assert.Equal(Mean(r => Math.Clamp(((r.Target - r.Start).magnitude / r.Path - 0.25) * 10 / 0.6, 0, 10)), saved.optimality, Tolerance);
            Assert.Equal(Mean(r => Math.Min(10, 3 * r.Path / (time - stay / 2))), saved.velocity, Tolerance);
            Assert.Equal(Mean(r => Math.Min(10, 1000 / (1 + 100 * Rms(r)))), saved.deviation, Tolerance);
            Assert.InRange(saved.smoothness, 0f, 10f);
            Assert.Equal(support, saved.support, Tolerance);
            double mqi = (saved.performance + saved.optimality + saved.velocity + saved.deviation + saved.smoothness + measuredSupport) / 6;
            Assert.Equal(mqi, saved.MQI, Tolerance);
        }

        /// <summary>
        /// The root mean square, over the samples, of the cross product of the straight line with
        /// the sample's offset from the start (distance from the line times its length).
        /// </summary>
        private static double Rms(Reach reach)
        {
            Vector2 line = reach.Target - reach.Start;
            return Math.Sqrt(reach.Samples.Average(p =>
            {
                Vector2 offset = p - reach.Start;
                double cross = line.x * offset.y - line.y * offset.x;
                return cross * cross;
            }));
        }

        /// <summary>A value as the cards and the results table show it.</summary>
        protected static string Shown(float value) => value.ToString("0.0", CultureInfo.GetCultureInfo("en"));

        /// <summary>One frame with the cursor at a world point (the hand at point / Scale), then its contacts.</summary>
        private void Frame(Vector2 cursor)
        {
            Hand(cursor.x / Scale, cursor.y / Scale);
            Engine.Step();
            Contacts();
        }

        private void Move(Vector2 from, Vector2 to, int frames, List<Vector2> samples)
        {
            for (int i = 1; i <= frames; i++)
            {
                Vector2 at = Vector2.Lerp(from, to, (float)i / frames);
                Frame(at);
                samples?.Add(at);
            }
        }

        /// <summary>Frames with the cursor kept at one point until the condition holds.</summary>
        private void Hold(Vector2 cursor, Func<bool> until, float seconds, string what, List<Vector2> samples = null)
        {
            for (int frames = 0; !until(); frames++)
            {
                Assert.True(frames * Engine.FrameTime < seconds, "Timed out waiting for " + what);
                Frame(cursor);
                samples?.Add(cursor);
            }
        }

        /// <summary>
        /// What the physics engine reports after a frame: OnTriggerEnter2D to the centre or a target
        /// whose enabled circle the cursor's circle has come to overlap, OnTriggerExit2D when it leaves.
        /// </summary>
        private void Contacts()
        {
            Collider2D own = player.GetComponent<Collider2D>();
            Vector2 at = player.transform.position;
            CircleCollider2D[] colliders = Controller.GetComponentsInChildren<CircleCollider2D>();
            touching.RemoveWhere(c => !colliders.Contains(c));
            foreach (CircleCollider2D other in colliders)
            {
                bool overlaps = other.enabled && Vector2.Distance(at, other.transform.position) < own.bounds.extents.x + other.bounds.extents.x;
                if (overlaps && touching.Add(other))
                {
                    centreTouched = other.gameObject == Centre ? Time.time : centreTouched;
                    Message(other, "OnTriggerEnter2D", own);
                }
                else if (!overlaps && touching.Remove(other))
                {
                    Message(other, "OnTriggerExit2D", own);
                }
            }
        }

        private static void Message(Component receiver, string name, Collider2D other)
        {
            foreach (MonoBehaviour behaviour in receiver.GetComponents<MonoBehaviour>())
            {
                behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Collider2D) }, null)
                    ?.Invoke(behaviour, new object[] { other });
            }
        }

        /// <summary>
        /// The scene: orthographic camera, the cursor (before the controller, so it moves before
        /// the controller samples it in a frame), a canvas with the countdown, Start button and
        /// hidden results panel, and the controller with its audio, the hidden centre, the eight
        /// target places 3 units out and the target prefab.
        /// </summary>
        private void BuildScene<T>(Action<T, GameObject> wire) where T : AbstractReachingController
        {
            Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.orthographic = true;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            player = new GameObject("Player");
            player.AddComponent<SpriteRenderer>();
            player.AddComponent<CircleCollider2D>().radius = PlayerRadius;
            Wire(player.AddComponent<PlayerController>(), "_mainCamera", camera, "scaleModifier", Scale);

            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            TextMeshProUGUI countdown = Hidden(canvas, "Countdown").AddComponent<TextMeshProUGUI>();
            startButton = Ui<Button>(canvas, "Start");
            FinalResult = Hidden(canvas, "Final Result");

            GameObject go = new GameObject(typeof(T).Name);
            T controller = go.AddComponent<T>();
            go.AddComponent<AudioSource>();
            Centre = Hidden(go, "Centre");
            Centre.AddComponent<SpriteRenderer>();
            Centre.AddComponent<CircleCollider2D>().isTrigger = true;
            Wire(Centre.AddComponent<CenterScript>(), "_parentScript", controller, "_hitSource", Centre.AddComponent<AudioSource>());
            GameObject[] places = Enumerable.Range(0, 8).Select(i =>
            {
                GameObject place = Child(go, ((ReachingDirection)i).ToString());
                float angle = i * Mathf.PI / 4;
                place.transform.position = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0f) * Distance;
                return place;
            }).ToArray();
            GameObject target = Engine.Prefab("Target", p =>
            {
                p.AddComponent<SpriteRenderer>();
                CircleCollider2D collider = p.AddComponent<CircleCollider2D>();
                collider.radius = TargetRadius;
                collider.isTrigger = true;
                p.AddComponent<AudioSource>();
                Wire(p.AddComponent<TargetScript>(), "_exitingColliderRadious", 0.7f, "_successSprite", Sprites(1)[0]);
            });
            startButton.onClick.AddListener(controller.ButtonStartStage);
            Wire(controller, "_targetPrefab", target, "_centerObject", Centre, "_placeHolders", places, "_player", player,
                "_finalResult", FinalResult, "_audioListener", go.AddComponent<AudioListener>(), "_startButton", startButton, "_countdownText", countdown);
            Controller = controller;
            wire(controller, canvas);
        }

        /// <summary>A hidden setup panel: its instruction video and a Continue button wired to ButtonContinue.</summary>
        protected GameObject SetupPanel(GameObject canvas, string name)
        {
            GameObject panel = Hidden(canvas, name);
            ReachingSetup setup = Wire(panel.AddComponent<ReachingSetup>(), "_videoPlayer", Ui<VideoPlayer>(panel, "Video"));
            Ui<Button>(panel, "Continue").onClick.AddListener(setup.ButtonContinue);
            setups.Add(panel);
            return panel;
        }

        /// <summary>A parameters card of the given type with a text for each of its values and its value-type label.</summary>
        protected static AbstractParametersCard Card(Type type, GameObject parent)
        {
            GameObject go = Child(parent, type.Name);
            AbstractParametersCard card = (AbstractParametersCard)go.AddComponent(type);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => f.FieldType == typeof(TextMeshProUGUI)))
            {
                field.SetValue(card, Ui<TextMeshProUGUI>(go, field.Name));
            }
            LocalizeStringEvent valueType = Ui<LocalizeStringEvent>(go, "Value Type");
            valueType.StringReference = Key("Reaching_Values_Current");
            Fields.Set(card, "_valueType", valueType);
            return card;
        }
    }
}
