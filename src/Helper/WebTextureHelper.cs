/*
 * Loads a picture from a URL into a UITexture. It checks a session list of loaded textures first,
 * then CacheHandler storage, and only then asks CacheHandler to fetch it. A static list of names
 * being fetched lets a second helper for the same name wait instead of fetching again. That helper
 * resumes once the texture appears in either cache or the name leaves the list. Results go through
 * a delegate that defaults to ApplyTexture. The constructor only prepares the key and the session
 * list, and Load does the work.
 */
namespace Helper
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    
    public class WebTextureHelper
    {
        public delegate void OnApplyTextureHandler(Texture2D texture);

        /// <summary>
        /// Holds the cache key (name) and the texture; Load prefixes the name with the resize
        /// factor.
        /// </summary>
        private TextureData _textureData;
        private readonly string _picturePath;
        private readonly UITexture _uiTexture;
        private readonly OnApplyTextureHandler _delegate;
        private IEnumerator _ramCacheLoadingRoutine;
        /// <summary>
        /// Static and shared by every instance: the names whose fetch is in progress.
        /// </summary>
        private static List<string> _currentTexturesBeingProcessed;

        private float _resizeFactor;

        public static WebTextureHelper Instantiate(string picturePath, UITexture uiTexture, OnApplyTextureHandler @delegate = null)
        {
            return new WebTextureHelper(picturePath, uiTexture, @delegate);
        }

        private WebTextureHelper(string picturePath, UITexture uiTexture, OnApplyTextureHandler @delegate = null)
        {
            _textureData = new TextureData(AMTools.GetImageNameFromURL(picturePath));
            _picturePath = picturePath;
            _uiTexture = uiTexture;
            // Without a caller delegate, results go to ApplyTexture, which puts them on
            // _uiTexture.
            _delegate = @delegate ?? ApplyTexture;
            CheckCacheAndInit();
        }

        private void CheckCacheAndInit()
        {
            if (CacheHandler.SessionTextureCache == null)
            {
                CacheHandler.SessionTextureCache = new List<TextureData>();
            }
        }

        /// <summary>
        /// Coroutines run on the given MonoBehaviour when one is passed, otherwise on _uiTexture.
        /// </summary>
        public void Load(float resizeFactor = 1f, bool needToCompleteURL = true, MonoBehaviour useCustomBehaviourToHoldCoroutine = null)
        {
            if (AMTools.IsNullEmpty(_picturePath))
            {
                return;
            }

            _resizeFactor = resizeFactor;

            // The factor is part of the key, so one picture at two sizes is cached twice; factor
            // 0.5 and name "a.png" give "0.5*a.png", and the default gives "1*a.png".
            ProcessTextureNameFromResizingFactor(resizeFactor);

            if (_currentTexturesBeingProcessed == null)
            {
                _currentTexturesBeingProcessed = new List<string>();
            }

            // Another instance is already fetching this name, so wait rather than request it
            // again.
            if (_currentTexturesBeingProcessed.Count > 0 && _currentTexturesBeingProcessed.Contains(_textureData.name))
            {
                if (useCustomBehaviourToHoldCoroutine != null)
                {
                    useCustomBehaviourToHoldCoroutine.StartCoroutine(WaitUntilCurrentTextureProcessIsFinished(useCustomBehaviourToHoldCoroutine));
                }
                else
                {
                    _uiTexture.StartCoroutine(WaitUntilCurrentTextureProcessIsFinished());
                }
                return;
            }

            // A session entry may still have a null texture, so WaitLoading polls until it is set.
            if (CacheHandler.SessionTextureCache.Contains(_textureData.name))
            {
                _ramCacheLoadingRoutine = WaitLoading(CacheHandler.SessionTextureCache.GetElement(_textureData.name));

                if (useCustomBehaviourToHoldCoroutine != null)
                {
                    useCustomBehaviourToHoldCoroutine.StartCoroutine(_ramCacheLoadingRoutine);
                }
                else
                {
                    _uiTexture.StartCoroutine(_ramCacheLoadingRoutine);    
                }
                
                return;
            }

            // Found in storage: the out argument fills the texture, which is recorded in the
            // session list and delivered at once.
            if (CacheHandler.IsItemExisting(_textureData.name, out _textureData.texture))
            {
                CacheHandler.SessionTextureCache.Add(_textureData);
                _delegate(_textureData.texture);
                return;
            }

            // Marked before the request so later Load calls for this name take the waiting branch.
            if (!_currentTexturesBeingProcessed.Contains(_textureData.name))
            {
                _currentTexturesBeingProcessed.Add(_textureData.name);
            }

            // The events are static and fire for every texture. Each handler checks the name and
            // unsubscribes once its own name arrives.
            CacheHandler.OnTextureCached += OnTextureCached;
            CacheHandler.OnTextureFailedToCache += OnTextureFailedToCache;
            CacheHandler.AddToCache(_picturePath, _textureData.name, false, needToCompleteURL);
        }

        private IEnumerator WaitUntilCurrentTextureProcessIsFinished(MonoBehaviour useCustomBehaviourToHoldCoroutine = null)
        {
            // Resumes when the texture is stored, is in the session list, or its fetch has ended.
            // After a failed fetch neither branch below matches, so the delegate is not called.
            yield return new WaitUntil(() => CacheHandler.IsItemExisting(_textureData.name, out _textureData.texture) || CacheHandler.SessionTextureCache.Contains(_textureData.name) || !_currentTexturesBeingProcessed.Contains(_textureData.name));

            if (CacheHandler.SessionTextureCache.Contains(_textureData.name))
            {
                _ramCacheLoadingRoutine = WaitLoading(CacheHandler.SessionTextureCache.GetElement(_textureData.name));
                if (useCustomBehaviourToHoldCoroutine != null)
                {
                    useCustomBehaviourToHoldCoroutine.StartCoroutine(_ramCacheLoadingRoutine);
                }
                else
                {
                    _uiTexture.StartCoroutine(_ramCacheLoadingRoutine);    
                }
            }
            else if (CacheHandler.IsItemExisting(_textureData.name, out _textureData.texture))
            {
                // Avoids a duplicate session entry.
                if (!CacheHandler.SessionTextureCache.Contains(_textureData.name))
                {
                    CacheHandler.SessionTextureCache.Add(_textureData);
                }
                _delegate(_textureData.texture);
            }
        }

        private void ProcessTextureNameFromResizingFactor(float resizeFactor)
        {
            _textureData.name = resizeFactor + "*" + _textureData.name;
        }

        private void OnTextureCached(string name, Texture2D texture)
        {
            if (name == _textureData.name)
            {
                _delegate(texture);
                if (_textureData.texture == null)
                {
                    // ApplyTexture already calls SetTexture, so this only fills the texture for a
                    // custom delegate.
                    _textureData.SetTexture(texture);
                }
                CacheHandler.OnTextureCached -= OnTextureCached;
                CacheHandler.OnTextureFailedToCache -= OnTextureFailedToCache;
                // The session entry is added before the name is removed, so a waiter woken by the
                // removal finds it.
                CacheHandler.SessionTextureCache.Add(_textureData);

                if (_currentTexturesBeingProcessed.Contains(name))
                {
                    _currentTexturesBeingProcessed.Remove(name);
                }
            }
        }

        private void OnTextureFailedToCache(string name)
        {
            if (name == _textureData.name)
            {
                CacheHandler.OnTextureCached -= OnTextureCached;
                CacheHandler.OnTextureFailedToCache -= OnTextureFailedToCache;
            }

            // Removing the name wakes waiting instances, which then find no texture and do
            // nothing.
            if (name == _textureData.name && _currentTexturesBeingProcessed.Contains(name))
            {
                _currentTexturesBeingProcessed.Remove(name);
            }
        }

        private void ApplyTexture(Texture2D texture)
        {
            // The resized flag stops the same TextureData being scaled twice. A 512x256 texture at
            // 0.5 passes 256 and 128 to TextureScale.Point, and the int cast truncates, so 101 at
            // 0.3 gives 30.
            if (_resizeFactor != 1f && !_textureData.resized)
            {
                TextureScale.Point(texture, (int)(texture.width * _resizeFactor), (int)(texture.height * _resizeFactor));
                _textureData.resized = true;
            }
            
            _uiTexture.mainTexture = texture;
            _textureData.SetTexture(texture);
        }

        private IEnumerator WaitLoading(TextureData data)
        {
            while (data.texture == null)
            {
                yield return null;
            }

            // Adopts the shared session entry, so its resized flag stops ApplyTexture from scaling
            // a texture that is already scaled.
            _textureData = data;
            _delegate(_textureData.texture);
        }
    }
}
