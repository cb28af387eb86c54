// Stand-ins for the FrameServer and Game namespaces: the game's scripts name them in a using and take nothing from them.
namespace FrameServer
{
    // A namespace without types is not emitted, and the using would then fail to resolve.
    internal class FrameServerPlaceholder
    {
    }
}

namespace Game
{
    // A namespace without types is not emitted, and the using would then fail to resolve.
    internal class GamePlaceholder
    {
    }
}
