// The gesture a player waits for is a ManagerGesture.GestureActions (PlayerAI names it ManagerGestureEvent).
global using ManagerGestureEvent = ManagerGesture.GestureActions;

// Namespaces the scripts import and use nothing from.
namespace X3DEditor
{
	class Placeholder {}
}

namespace WeWantToKnow
{
	class Placeholder {}
}

namespace DalteTor.Net.GestureEngine
{
	class Placeholder {}
}

namespace DalteTor.Net.GestureUtils
{
	class Placeholder {}
}
