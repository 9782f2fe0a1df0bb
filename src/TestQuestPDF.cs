/*
 * A MonoBehaviour whose empty Start makes attaching it have no effect.
 */
using UnityEngine;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;


public class TestQuestPDF : MonoBehaviour
{
    void Start()
    {

    }
}
