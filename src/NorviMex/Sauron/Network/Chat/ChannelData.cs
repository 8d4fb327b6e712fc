/*
 * Plain struct with user and space IDs and a roomId that may be null.
 */
namespace NorviMex.Sauron.Network.Chat
{
    public struct ChannelData
    {
        public int userId;
        public int? roomId;
        public int spaceId;
    }
}
