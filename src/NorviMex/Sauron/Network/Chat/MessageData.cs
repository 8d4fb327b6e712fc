using System;

namespace NorviMex.Sauron.Network.Chat
{
    /// <summary>
    /// Describe the type of the sender of a message
    /// </summary>
    public enum SenderType
    {
        User,
        Trainer,
        Admin,
        NorviMex
    }

    /// <summary>
    /// Describe a message received on the chat
    /// </summary>
    [Serializable]
    public struct MessageData
    {
        public int      messageID;  // The unique ID of the message

        public int      senderID;   // The ID of the person who sent the message
        public string   senderName; // The name of the sender

        public SenderType  senderType; // Describe the type of the sender

        public ulong    date;       // When the message has been sent in Ticks

        public string   content;    // Content of the message
    }
}
