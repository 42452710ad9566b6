// The set-ups of the four scenes (SceneName indices), registered with the engine stand-in. The tests
// register them through Scenes.RegisterAll too.
using System;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        public static void RegisterAll()
        {
            Register(SceneName.Menu, MenuScene.SetUp);
            Register(SceneName.BodyShapeEditor, EditorScenes.BodyShapeEditor);
            Register(SceneName.CreatureEditor, EditorScenes.CreatureEditor);
            Register(SceneName.Game, GameScene.SetUp);
        }

        static void Register(SceneName scene, Action setUp)
        {
            StandInEngine.RegisterScene((int)scene, () =>
            {
                // The press handlers of the previous scene went with its objects. Scene.current is
                // what Scene.Load sets; a scene opened by index (the first, or a test's) sets it too.
                Buttons.Clear();
                Scene.current = scene;
                setUp();
            }, scene.ToString());
        }
    }
}
