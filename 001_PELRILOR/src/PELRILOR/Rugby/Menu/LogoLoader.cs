using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// Loads team logos into UI textures one request at a time (WidgetOverlayStack.Update drives
    /// it), sets logo sprites from the shared logo atlases and loads player portraits. A texture
    /// that is unloaded before its logo arrives is left empty.
    /// </summary>
    public class LogoLoader
    {
        private const string LogoFolder = "GUIArtwork/TeamLogos/";
        private const string LogoAtlasPath = "GUIArtwork/TeamLogos/LogoAtlas";
        private const string PortraitFolder = "GUIArtwork/Portraits/";

        private readonly List<LogoLoaderAction> queue = new List<LogoLoaderAction>();
        private LogoLoaderAction current;
        private ResourceRequest currentRequest;

        private readonly List<UIAtlas> logoAtlases = new List<UIAtlas>();
        /// <summary>
        /// Screens that asked for the atlases and have not let them go yet.
        /// </summary>
        private int atlasUsers;

        /// <summary>
        /// The Resources path of a team's logo texture, e.g. "GUIArtwork/TeamLogos/LeftFlag/ENG".
        /// </summary>
        private static string GetLogoPath(string assetName, LogoLoaderAction.LogoType logoType)
        {
            return LogoFolder + logoType + "/" + assetName;
        }

        public void LoadLogo(UITexture target, string assetName, LogoLoaderAction.LogoType logoType, Action callback = null)
        {
            if (target == null)
            {
                return;
            }

            queue.Add(new LogoLoaderAction
            {
                actionType = LogoLoaderAction.ActionType.Load,
                AssetName = assetName,
                uiTexture = target,
                logoType = logoType,
                callback = callback,
                state = LogoLoaderAction.ProcessingState.InQueue
            });
        }

        /// <summary>
        /// LoadLogo, then waits until the logo has arrived (or the texture is gone).
        /// </summary>
        public IEnumerator LoadLogoAsync(UITexture target, string assetName, LogoLoaderAction.LogoType logoType)
        {
            bool loaded = false;
            LoadLogo(target, assetName, logoType, () => loaded = true);
            while (!loaded && target != null)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Clears the texture at once and drops the loads still waiting for it.
        /// </summary>
        public void UnLoadLogo(UITexture target)
        {
            if (target == null)
            {
                return;
            }

            queue.RemoveAll(action => action.uiTexture == target);
            if (current != null && current.uiTexture == target)
            {
                current.actionType = LogoLoaderAction.ActionType.Unload;
                current.state = LogoLoaderAction.ProcessingState.UnLoading;
            }
            target.mainTexture = null;
        }

        public void LoadLogoAtlases()
        {
            if (atlasUsers == 0)
            {
                GameObject atlasObject = Resources.Load(LogoAtlasPath, typeof(GameObject)) as GameObject;
                if (atlasObject != null)
                {
                    logoAtlases.AddRange(atlasObject.GetComponentsInChildren<UIAtlas>());
                }
            }
            atlasUsers++;
        }

        public void UnloadLogoAtlases()
        {
            if (atlasUsers > 0)
            {
                atlasUsers--;
                if (atlasUsers == 0)
                {
                    logoAtlases.Clear();
                }
            }
        }

        /// <summary>
        /// Shows the team's logo on the sprite: from the loaded logo atlas that has it, else from
        /// the sprite's own atlas.
        /// </summary>
        public void SetSprite(ref UISprite sprite, string assetName)
        {
            if (sprite == null)
            {
                return;
            }

            for (int i = 0; i < logoAtlases.Count; i++)
            {
                if (logoAtlases[i] != null && logoAtlases[i].GetListOfSprites().Contains(assetName))
                {
                    sprite.atlas = logoAtlases[i];
                    break;
                }
            }
            sprite.spriteName = assetName;
        }

        public IEnumerator SetPortraitAsync(UITexture target, string portraitName)
        {
            ResourceRequest request = Resources.LoadAsync(PortraitFolder + portraitName, typeof(Texture2D));
            while (!request.isDone)
            {
                yield return null;
            }

            if (target != null)
            {
                target.mainTexture = request.asset as Texture2D;
            }
        }

        /// <summary>
        /// Starts the next queued load, and finishes the running one once its texture is in.
        /// </summary>
        public void Update()
        {
            if (current == null)
            {
                if (queue.Count == 0)
                {
                    return;
                }

                current = queue[0];
                queue.RemoveAt(0);
                current.state = LogoLoaderAction.ProcessingState.Loading;
                currentRequest = Resources.LoadAsync(GetLogoPath(current.AssetName, current.logoType), typeof(Texture2D));
            }

            if (!currentRequest.isDone)
            {
                return;
            }

            LogoLoaderAction finished = current;
            current = null;
            if (finished.actionType == LogoLoaderAction.ActionType.Load && finished.uiTexture != null)
            {
                finished.uiTexture.mainTexture = currentRequest.asset as Texture2D;
            }
            currentRequest = null;
            finished.state = LogoLoaderAction.ProcessingState.Complete;

            if (finished.actionType == LogoLoaderAction.ActionType.Load && finished.callback != null)
            {
                finished.callback();
            }
        }

        public void ReleaseReferences()
        {
            queue.Clear();
            current = null;
            currentRequest = null;
            logoAtlases.Clear();
            atlasUsers = 0;
        }
    }
}
