/*
 * Static slot sharing one RocketMain reference without direct class links; null until assigned.
 */
using Control;
using Main;
using Main.Reporting;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Games.Rocket
{
    public static class RocketLocationPointer
    {
        public static RocketMain mainScript;
    }
}
