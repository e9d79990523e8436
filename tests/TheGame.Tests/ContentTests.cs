/*
 * Loads the shipped content and level files through the game's own loaders and checks what they
 * hold. The constructor runs an empty script so that BaseGame.AssetManager exists. xUnit builds a
 * new instance for each test, so every test gets that run first. A load passes when it doesn't
 * throw; return values are checked only where a test asserts on them. The last test writes its own
 * level file to the temp folder to see which bad values the parser passes over and which it
 * rejects.
 */
using System;
using System.IO;
using System.Linq;
using Solroto;
using Solroto.Gameplay;
using Solroto.Graphics;
using Xunit;

namespace TheGame.Tests
{
    /// <summary>
    /// The content as the game loads it: the placeholders through AssetManager and the game's own
    /// content readers, and the level files through Level.
    /// </summary>
    public class ContentTests
    {
        public ContentTests()
        {
            // An empty script: Game1 builds its managers and device, then ends at once.
            GameRun.Play("");
        }

        [Fact]
        public void EveryFileOfTheContentLoads()
        {
            // Each asset is fetched by its file name without extension, so any file a loader can't
            // read throws and fails the test; the loaded objects are discarded.
            foreach (string file in Directory.GetFiles(BaseGame.AssetManager.MODEL_ROOT))
                BaseGame.AssetManager.GetModel(Path.GetFileNameWithoutExtension(file));
            foreach (string file in Directory.GetFiles(BaseGame.AssetManager.SPRITES_ROOT))
                BaseGame.AssetManager.GetSpriteFrameData(Path.GetFileNameWithoutExtension(file));
            foreach (string file in Directory.GetFiles(BaseGame.AssetManager.TEXTURE_ROOT))
                BaseGame.AssetManager.GetTexture(Path.GetFileNameWithoutExtension(file));
            foreach (string file in Directory.GetFiles(BaseGame.AssetManager.SFX_ROOT))
                BaseGame.AssetManager.GetSound(Path.GetFileNameWithoutExtension(file));
            foreach (string file in Directory.GetFiles(BaseGame.AssetManager.VIDEOS_ROOT))
                BaseGame.AssetManager.GetVideo(Path.GetFileNameWithoutExtension(file));
            string[] levels = Directory.GetFiles(Path.Combine(BaseGame.AssetManager.RootAssetsDirectory, "Levels"));
            // Exactly 48 level files; one added or removed in Levels fails here before any is
            // parsed.
            Assert.Equal(48, levels.Length);
            foreach (string file in levels)
                new Level().LoadFromAssets(Path.GetFileName(file));
        }

        [Fact]
        public void ModelsAreSkinnedOnlyWithSkinningData()
        {
            // cannonbot must come back as a SkinnedModel. Its five clip names are sorted before
            // comparing, so the order they are stored in doesn't matter.
            SkinnedModel bot = Assert.IsType<SkinnedModel>(BaseGame.AssetManager.GetModel("cannonbot"));
            Assert.Equal(new[] { "boostup", "idle", "shoot", "trans", "walk" }, bot.SkinningData.AnimationClips.Keys.OrderBy(k => k));
            Assert.Equal(TimeSpan.FromSeconds(0.5), bot.SkinningData.AnimationClips["trans"].Duration);
            Assert.Equal(1, ((SkinnedModel)BaseGame.AssetManager.GetModel("violet")).SkinningData.BoneMap["VioletRig_Weapon_MuzzleFlash"]);
            StaticModel arrow = Assert.IsType<StaticModel>(BaseGame.AssetManager.GetModel("arrow"));
            // Radius times 0.001 equals 4 to three decimal places, so the sphere radius is about
            // 4000.
            Assert.Equal(4f, arrow.BoundingSphere.Radius * 0.001f, 3);
            // A clone keeps the static type and does not turn into a skinned model.
            Assert.IsType<StaticModel>(arrow.Clone());
        }

        [Fact]
        public void SpriteSheetsHoldEveryFrameTheCodeIndexes()
        {
            SpriteFrameData icons = BaseGame.AssetManager.GetSpriteFrameData("actionScript_256x64");
            // One frame for Invalid, then one a node type.
            Assert.Equal(10, icons.Frames.Count);
            // Frame 1 starts at x 256 with the same 256x64 size, so the frames sit side by side
            // along the sheet.
            Assert.Equal(new Microsoft.Xna.Framework.Rectangle(256, 0, 256, 64), icons.Frames[1].Rectangle);
            // The sprite sheet and a direct texture request return the same object, so both go
            // through one cached texture.
            Assert.Same(icons.Texture, BaseGame.AssetManager.GetTexture("actionScript_256x64"));
        }

        [Fact]
        public void ShippedLevelsChainToTheCreditsWithABossAtEachMissionEnd()
        {
            Level level = new Level();
            level.LoadFromAssets("LEVEL04d.level");
            Assert.Equal(LevelType.BossFight, level.LevelType);
            Assert.Equal("LEVEL05a.level", level.NextLevel);
            Assert.Single(level.Objects.OfType<Boss>());
            // The same Level instance is loaded again, so NextLevel must be replaced by the second
            // file's value; "NULL" is the string the last level carries.
            level.LoadFromAssets("LEVEL12d.level");
            Assert.Equal("NULL", level.NextLevel);
            // A fresh Level here, so LevelType, Transition and the object list don't carry over
            // from the boss levels.
            level = new Level();
            level.LoadFromAssets("LEVEL01a.level");
            Assert.Equal(LevelType.Normal, level.LevelType);
            Assert.Equal(Level.TransitionType.Fade, level.Transition);
            Assert.Single(level.Objects.OfType<LevelSwitch>());
            Assert.Equal(9, level.AllowedNodes.Count);
        }

        [Fact]
        public void LevelParserSkipsABadPhysicalValueButRefusesAnUnknownNode()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".level");
            // Mass="heavy" isn't a number; the Rock must still load with that value skipped.
            File.WriteAllText(file, "<Level NodeLimit=\"1\"><SceneObjects>" +
                "<Rock Model=\"crate\" Position=\"0,5,0\" Rotation=\"0,0,0\" Scale=\"0.001\"><IPhysical Mass=\"heavy\"/></Rock>" +
                "</SceneObjects><AllowedNodes><Rocket/></AllowedNodes></Level>");
            Level level = new Level();
            level.LoadFromAnywhere(file);
            Assert.IsType<Rock>(Assert.Single(level.Objects));
            Assert.Equal(new[] { NodeType.Rocket }, level.AllowedNodes);

            // Only the allowed node changes, so the ArgumentException comes from Teleport and not
            // from the bad Mass.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<Rocket/>", "<Teleport/>"));
            Assert.Throws<ArgumentException>(() => new Level().LoadFromAnywhere(file));
        }
    }
}
