/*
 * Two event-argument types that carry either a dialog's close reason or its modal result to event
 * handlers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LionOfNemea.Core.Interfaces;
using LionOfNemea.Core.SpriteBatchExt;
using LionOfNemea.Core.UI2;
using LionOfNemea.Core.Widgets;

namespace LionOfNemea.UI.Menu
{
    internal class DialogCloseEventArgs : EventArgs
    {
        /// <summary>
        /// Public field, so handlers can read or change the value after construction.
        /// </summary>
        public DialogCloseReason Reason;

        public DialogCloseEventArgs(DialogCloseReason reason)
        {
            Reason = reason;
        }
    }

    internal class DialogQueryEventArgs : EventArgs
    {
        public ModalResult ModalResult;

        public DialogQueryEventArgs(ModalResult mr)
        {
            ModalResult = mr;
        }
    }
}
