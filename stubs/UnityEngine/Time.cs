// Stand-in for the Unity engine's clock (UnityEngine.Time): time stands still until the engine
// stand-in's frame loop advances it by a fixed step, so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; set; }
        public static float deltaTime { get; set; }
    }
}
