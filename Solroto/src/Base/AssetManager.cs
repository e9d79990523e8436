/*
 * Caches game assets by name, one dictionary per kind, in front of an XNA ContentManager. Each
 * LoadX call loads through the ContentManager and adds the result under a key the caller chooses.
 * The path gets the kind's subfolder under the content root, except for shaders and fonts. The
 * single-argument overloads use the asset name as the key. Each GetX looks up its dictionary and,
 * on a miss, loads with the requested name as both asset path and key, so later calls hit the
 * cache. Dispose releases only the shader effects.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Solroto.Base
{
    public class AssetManager : IDisposable
    {
        /// <summary>
        /// Keys are the names given at load time, not asset paths. Each dictionary is its own
        /// namespace, except that animated sprites also put their sheet texture into textures.
        /// </summary>
        private Dictionary<string, SpriteFont> fonts;
        private Dictionary<string, Solroto.Graphics.BaseModel> models;
        private Dictionary<string, Texture2D> textures;
        private Dictionary<string, Solroto.Graphics.ShaderEffect> shaders;
        private Dictionary<string, Solroto.Graphics.SpriteFrameData> animatedSprites;
        private Dictionary<string, SoundEffect> soundEffects;
        private Dictionary<string, Song> songs;
        private Dictionary<string, Video> videos;

        private readonly ContentManager contentManager;
        /// <summary>
        /// Subfolder roots are built once in the constructor from the ContentManager's
        /// RootDirectory, so a later change of RootDirectory is not reflected in them.
        /// </summary>
        public readonly string MODEL_ROOT;
        public readonly string VIDEOS_ROOT;
        public readonly string TEXTURE_ROOT;
        public readonly string SPRITES_ROOT;
        public readonly string SFX_ROOT;
        public readonly string MUSIC_ROOT;

        public string RootAssetsDirectory
        {
            get
            {
                return contentManager.RootDirectory;
            }
        }

        public AssetManager(ContentManager contentManager)
        {
            models = new Dictionary<string, Solroto.Graphics.BaseModel>();
            textures = new Dictionary<string, Texture2D>();
            animatedSprites = new Dictionary<string, Solroto.Graphics.SpriteFrameData>();
            shaders = new Dictionary<string, Solroto.Graphics.ShaderEffect>();
            fonts = new Dictionary<string, SpriteFont>();
            soundEffects = new Dictionary<string, SoundEffect>();
            songs = new Dictionary<string, Song>();
            videos = new Dictionary<string, Video>();

            this.contentManager = contentManager;

            VIDEOS_ROOT = Path.Combine(contentManager.RootDirectory, "Videos");
            MODEL_ROOT = Path.Combine(contentManager.RootDirectory, "Models");
            TEXTURE_ROOT = Path.Combine(contentManager.RootDirectory, "Textures");
            SPRITES_ROOT = Path.Combine(contentManager.RootDirectory, "Sprites");
            SFX_ROOT = Path.Combine(contentManager.RootDirectory, "SFX");
            MUSIC_ROOT = Path.Combine(contentManager.RootDirectory, "MUSIC");
        }

        public ContentManager Content
        {
            get { return contentManager; }
        }

        /// <summary>
        /// Discard the specified texture. Use when late texture switch is desired.
        /// </summary>
        /// <param name="texture"></param>
        public void DiscardTexture(string texture)
        {
            // Throws KeyNotFoundException when the name is not cached; the next GetTexture reloads
            // from the ContentManager, which owns the texture and hands the same one back, so it
            // is not disposed here.
            Texture2D tex = textures[texture];
            textures.Remove(texture);
        }

        /// <summary>
        /// Dispose of the asset manager, releasing unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            foreach (Solroto.Graphics.ShaderEffect effect in shaders.Values)
            {
                // Only shader effects are disposed here; the other cached assets are left alone.
                // Clearing the dictionary means a second call, such as the finalizer's after an
                // explicit Dispose, finds nothing to dispose.
                effect.Effect.Dispose();
            }
            shaders.Clear();
        }
        /// <summary>
        /// It is critical that AssetManager gets disposed. This is just a backup solution!
        /// </summary>
        ~AssetManager()
        {
            Dispose();
        }

        /// <summary>
        /// Load a model with assetName. That name will be assigned to the model_name so that the resulting
        /// model can be identified by it.
        /// </summary>
        /// <param name="assetName"></param>
        /// <param name="modelName"></param>
        public void LoadModel(string assetName, string modelName)
        {
            // The Tag must hold an ExtraData from the content pipeline. For a model without it,
            // extra is null and the next check throws NullReferenceException.
            Model model_m = contentManager.Load<Model>(Path.Combine(MODEL_ROOT, assetName));
            Solroto.Graphics.ExtraData extra = model_m.Tag as Solroto.Graphics.ExtraData;

            Solroto.Graphics.BaseModel model = null;

            // A model with skinning data becomes a SkinnedModel and any other a StaticModel; both
            // are cached as BaseModel.
            if (extra.skinningData == null)
                model = new Solroto.Graphics.StaticModel(model_m, modelName);
            else
                model = new Solroto.Graphics.SkinnedModel(model_m, modelName);

            // Dictionary.Add throws ArgumentException if modelName is already cached, so load each
            // name once or go through GetModel.
            models.Add(modelName, model);
        }

        public void LoadVideo(string assetName, string videoName)
        {
            Video model_m = contentManager.Load<Video>(Path.Combine(VIDEOS_ROOT, assetName));
            videos.Add(videoName, model_m);
        }
        public void LoadVideo(string name)
        {
            LoadVideo(name, name);
        }
        public Video GetVideo(string name)
        {
            if (!videos.ContainsKey(name))
                LoadVideo(name, name);
            return videos[name];
        }

        public void LoadTexture(string assetName, string textureName)
        {
            Texture2D texture2d = contentManager.Load<Texture2D>(Path.Combine(TEXTURE_ROOT, assetName));
            textures.Add(textureName, texture2d);
        }

        public void LoadAnimatedSprite(string assetName, string spriteName)
        {
            Solroto.Graphics.SpriteFrameData fd = contentManager.Load<Solroto.Graphics.SpriteFrameData>(
                Path.Combine(SPRITES_ROOT, assetName));
            animatedSprites.Add(spriteName, fd);
            // The sheet texture is also cached under spriteName, so GetTexture(spriteName) returns
            // it. If textures already holds that key, this Add throws after the frame data has
            // been cached.
            textures.Add(spriteName, fd.Texture);
        }

        public void LoadShader(string assetName, string shaderName)
        {
            // Unlike models, textures and sounds, the asset name goes to the ContentManager as
            // given, relative to its root rather than a subfolder.
            Effect effect = contentManager.Load<Effect>(assetName);
            Solroto.Graphics.ShaderEffect shader = new Solroto.Graphics.ShaderEffect(effect);
            shaders.Add(shaderName, shader);
        }

        public void LoadFont(string assetName, string fontName)
        {
            // As with shaders, no subfolder is prefixed to the font's asset name.
            SpriteFont effect = contentManager.Load<SpriteFont>(assetName);
            fonts.Add(fontName, effect);
        }

        public void LoadShader(string assetName)
        {
            LoadShader(assetName, assetName);
        }

        public void LoadModel(string assetName)
        {
            LoadModel(assetName, assetName);
        }

        public void LoadTexture(string assetName)
        {
            LoadTexture(assetName, assetName);
        }

        public void LoadAnimatedSprite(string assetName)
        {
            LoadAnimatedSprite(assetName, assetName);
        }

        public void LoadFont(string assetName)
        {
            LoadFont(assetName, assetName);
        }

        public Solroto.Graphics.BaseModel GetModel(string name)
        {
            // This is the lazy path every GetX follows. A miss loads with name as the asset path,
            // so an asset loaded earlier under a different alias is found only by that alias.
            if (!models.ContainsKey(name))
                LoadModel(name);
            return models[name];
        }

        public Texture2D GetTexture(string name)
        {
            if (!textures.ContainsKey(name))
                LoadTexture(name);
            return textures[name];
        }

        public Solroto.Graphics.SpriteFrameData GetSpriteFrameData(string name)
        {
            if (!animatedSprites.ContainsKey(name))
                LoadAnimatedSprite(name);
            return animatedSprites[name];
        }

        public Solroto.Graphics.ShaderEffect GetShader(string name)
        {
            if (!shaders.ContainsKey(name))
            {
                LoadShader(name);
            }
            return shaders[name];
        }

        public SpriteFont GetFont(string name)
        {
            if (!fonts.ContainsKey(name))
                LoadFont(name);
            return fonts[name];
        }

        public IList<string> GetModelNames()
        {
            List<string> names = new List<string>();
            foreach (string name in models.Keys)
            {
                names.Add(name);
            }
            // Returns a read-only copy of the keys taken at this moment; models loaded later do
            // not appear in it.
            return names.AsReadOnly();
        }

        public void LoadSound(string assetName, string soundName)
        {
            SoundEffect soundEffect = contentManager.Load<SoundEffect>(Path.Combine(SFX_ROOT, assetName));
            soundEffects.Add(soundName, soundEffect);
        }

        public void LoadSound(string assetName)
        {
            LoadSound(assetName, assetName);
        }

        public void LoadSong(string assetName, string songName)
        {
            // Only songs ignore a repeated name instead of throwing, and they keep the first song
            // loaded under it.
            if (!songs.ContainsKey(songName))
            {
                Song song = contentManager.Load<Song>(Path.Combine(MUSIC_ROOT, assetName));
                songs.Add(songName, song);
            }
        }
        public Song GetSong(string name)
        {
            if (!songs.ContainsKey(name))
                LoadSong(name, name);
            return songs[name];
        }

        public void LoadSong(string assetName)
        {
            LoadSong(assetName, assetName);
        }

        public SoundEffect GetSound(string name)
        {
            if (!soundEffects.ContainsKey(name))
                LoadSound(name);
            return soundEffects[name];
        }
    }
}
