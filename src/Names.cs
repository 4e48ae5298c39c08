// Namespaces the scripts import and use nothing from.
namespace X3DEditor {}
namespace WeWantToKnow {}
namespace DalteTor.Net.GestureEngine {}
namespace DalteTor.Net.GestureUtils {}
