// Stand-in of the Unity engine (placeholder until the engine stand-in lands).
namespace UnityEngine { }
