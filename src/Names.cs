// The gesture a player waits for is a ManagerGesture.GestureActions (PlayerAI names it ManagerGestureEvent).
global using ManagerGestureEvent = ManagerGesture.GestureActions;

// Namespaces the scripts import and use nothing from.
namespace X3DEditor {}
namespace WeWantToKnow {}
namespace DalteTor.Net.GestureEngine {}
namespace DalteTor.Net.GestureUtils {}
