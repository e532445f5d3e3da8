// An empty namespace; FriendManager and FriendRequest import it.
namespace Aperture {
}
