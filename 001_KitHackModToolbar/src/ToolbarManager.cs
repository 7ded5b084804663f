/*
 * Holds a single shared list of toolbar buttons that other code registers and FloatingToolbarUI
 * reads through Buttons on each draw. Initialize creates the instance at most once but replaces
 * the logger on every call. RegisterButton relies on that static logger, which is set whenever
 * Instance has been created.
 */
using System;
using System.Collections.Generic;
using BepInEx.Logging;
using UnityEngine;

namespace KitHackModToolbar
{
    public class ToolbarManager
    {
        /// <summary>
        /// Stays null until Initialize runs, because the constructor is private.
        /// </summary>
        public static ToolbarManager Instance { get; private set; }
        private static ManualLogSource log;

        private readonly List<ToolbarButton> buttons = new List<ToolbarButton>();

        public IReadOnlyList<ToolbarButton> Buttons
        {
            // Returns the live list as a read-only view, so callers see later registrations. The
            // UI copies it before use.
            get { return buttons; }
        }

        public static void Initialize(ManualLogSource logger)
        {
            if (Instance == null)
            {
                Instance = new ToolbarManager();
            }

            // This line runs on every call, so a later Initialize replaces the logger but keeps
            // the existing buttons.
            log = logger;
        }

        private ToolbarManager()
        {
        }

        /// <summary>
        /// Register button only. Toolbar window shows automatically once.
        /// </summary>
        public void RegisterButton(
            string modId,
            string buttonId,
            Texture2D iconTexture,
            Action onClick)
        {
            // Rejects a null or empty id and logs an error, so no button is added.
            if (string.IsNullOrEmpty(modId) || string.IsNullOrEmpty(buttonId))
            {
                log.LogError("RegisterButton failed: modId or buttonId null.");
                return;
            }

            // A null icon becomes Unity's white texture, so Icon is never null. OnClick may be
            // null, and the UI invokes it with ?. in that case. Ids are not checked for
            // duplicates, so registering the same pair twice adds two entries.
            var btn = new ToolbarButton
            {
                ModId = modId,
                ButtonId = buttonId,
                Icon = iconTexture ?? Texture2D.whiteTexture,
                OnClick = onClick
            };

            buttons.Add(btn);

            log.LogInfo("[Toolbar] Button registered: " + modId + ":" + buttonId);
        }

        /// <summary>
        /// A plain mutable record. The toolbar window labels each button only by ModId.
        /// </summary>
        public class ToolbarButton
        {
            public string ModId;
            public string ButtonId;
            public Texture2D Icon;
            public Action OnClick;
        }
    }
}
