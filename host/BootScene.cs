// The start's part of the engine: the boot scene ("ControlScene"), the first scene the player loads.
using Control;
using UnityEngine;
using UnityStandIn;

namespace Host
{
    public static class BootScene
    {
        /// <summary>
        /// Registers and loads the boot scene: one "Control" object with the device link on it
        /// (not "Controller": the SimonSays and Coloring scenes find their own controller by that name).
        /// Its Controller keeps it across loads and loads "MainMenu" in its Start (the first frame).
        /// </summary>
        public static GameObject Create()
        {
            GameObject controller = null;
            Scenes.Register(SceneNames.Control, () =>
            {
                controller = new GameObject("Control");
                controller.AddComponent<Controller>();
                controller.AddComponent<MatlabCommunication>();
                controller.AddComponent<DataFromMatlab>();
                controller.AddComponent<DataToMatlab>();
            });
            Engine.LoadScene(SceneNames.Control);
            return controller;
        }
    }
}
