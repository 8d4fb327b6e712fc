/*
 * Maps a message gravity to the colour it is shown in: Info white, Warning yellow, Error red.
 */
using NorviMex.Sauron.Database;
using NorviMex.Sauron.Log;
using NorviMex.Sauron.RightsManagement;
using NorviMex.Tools.Core.Async;
using NorviMex.Tools.Errors;
using Newtonsoft.Json;
using System;
using UnityEngine;
using static UnityEngine.Application;

namespace NorviMex.Sauron
{
    public static class MessageGravityExtension
    {
        /// <summary>
        /// Channels are written as 0–255 values divided by 255, since Color takes 0–1; all three
        /// colours are fully opaque.
        /// </summary>
        private static Color White = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
        private static Color Yellow = new Color(219f / 255f, 172f / 255f, 27f / 255f, 255f / 255f);
        private static Color Red = new Color(220f / 255f, 53f / 255f, 69f / 255f, 255f / 255f);
        public static Color GetColor(this MessageGravity msgGravity)
        {
            switch (msgGravity)
            {
                case MessageGravity.Info:
                    return White;
                case MessageGravity.Warning:
                    return Yellow;
                case MessageGravity.Error:
                    return Red;
            }
            // Any other value is logged and falls back to white, so callers always get a colour.
            Debug.LogError("GetColor of a MessageGravity not supported: " + msgGravity.ToString());
            return White;
        }
    }
}
