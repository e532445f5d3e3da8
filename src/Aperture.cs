// FriendManager and FriendRequest say `using Aperture;` but use nothing from it.
namespace Aperture {
}
