using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Solroto;
using Solroto.Audio;
using Solroto.Base;
using Solroto.Gameplay;
using Solroto.Graphics;

namespace TheGame
{
  /// <summary>
  /// This state represents the options screen.
  /// </summary>
  public class Options : Menu
  {  
    // min/max brightness values to check to pass to game's GraphicsManager.Brightness property (XNA default is +/-0.1)  
    private const float MAX_BRIGHTNESS = +0.6F;
    /// <summary>
    /// The slider maps this whole range onto the track, so stored values outside it would put the
    /// slider off its track.
    /// </summary>
    private const float MIN_BRIGHTNESS = -0.6F;

    // min/max volume values to pass to game's SoundManager.SfxVolume/MusicVolume properties 
    // ...and to pass to the AudioEngine, 0.0f is min volume, +1.0f is max volume
    private const float MIN_SFX_VOLUME = 0.0F;    
    private const float MAX_SFX_VOLUME = +1.0F;

    private const float MIN_MUSIC_VOLUME = 0.0F;    
    /// <summary>
    /// Music tops out at 0.6 while the slider still covers its full track, so a music value of 0.6
    /// sits at the right end.
    /// </summary>
    private const float MAX_MUSIC_VOLUME = +0.6F;

    // max/min contrast values to pass to game's GraphicsManager.Contrast property
    private const float MAX_CONTRAST = +0.8F;
    /// <summary>
    /// Contrast is clamped to this range in adjust, the same way as brightness.
    /// </summary>
    private const float MIN_CONTRAST = -0.8F;      

    // screen positions of sliders (state of the options)
    private static readonly Vector2 BRIGHTNESS_MIN  = new Vector2(305F, 140);
    /// <summary>
    /// The tracks run from x 305 to 652, 347 pixels, and the four options share those x bounds.
    /// </summary>
    private static readonly Vector2 BRIGHTNESS_MAX  = new Vector2(652F, BRIGHTNESS_MIN.Y);

    private static readonly Vector2 CONTRAST_MIN = new Vector2(BRIGHTNESS_MIN.X, 270);
    private static readonly Vector2 CONTRAST_MAX = new Vector2(BRIGHTNESS_MAX.X, CONTRAST_MIN.Y);
    
    private static readonly Vector2 SFX_SLIDER_MIN = new Vector2(BRIGHTNESS_MIN.X, 390);
    private static readonly Vector2 SFX_SLIDER_MAX = new Vector2(BRIGHTNESS_MAX.X, SFX_SLIDER_MIN.Y);

    private static readonly Vector2 MUSIC_SLIDER_MIN = new Vector2(BRIGHTNESS_MIN.X, 520);
    private static readonly Vector2 MUSIC_SLIDER_MAX = new Vector2(BRIGHTNESS_MAX.X, MUSIC_SLIDER_MIN.Y);
        
    // textures    
    private Texture2D slider;
    private Texture2D notch;

    // our cursor
    private AnimatedSprite cursor;    

    // sound played while adjusting the sfx volume
    private Sound sfxTest;

    // these positions never change at all - slider notches      
    private readonly Point origBrightness;
    /// <summary>
    /// Taken once in the constructor from the settings at that time, so the notches mark where
    /// brightness and contrast were when the screen opened.
    /// </summary>
    private readonly Point origContrast;

    // positions of the sliders (vectors that move as we adjust options)  
    private Point sfxSlider;
    /// <summary>
    /// Set from the value using the same mapping that adjust uses, so the slider and the setting
    /// stay in step.
    /// </summary>
    private Point musicSlider;
    private Point brightnessSlider;
    private Point contrastSlider;

    // our list of options
    private enum Option
    {
      Brightness,
      Contrast,
      SfxVolume,
      /// <summary>
      /// The order must match CURSOR_LOCS and the modulo-4 wrap in HandleInput.
      /// </summary>
      MusicVolume
    }

    // draw locations of each option's cursor
    private static readonly Point[] CURSOR_LOCS = new Point[]{
      new Point(50, 128), 
      new Point(50, 258),
      new Point(50, 378),
      new Point(50, 508)
    }; 

    // the actively selected option
    private Option selected;

    // ctor
    public Options() : base("options")
    {
      // The screen fades in from nothing when it is built.
      fadeRate = 0.03F;

      fadePercent = 0.0F;
      State = MenuState.FadingIn;

      // calc slider positions in game      
      origBrightness = brightnessSlider = BrightnessToPoint(BaseGame.GraphicsManager.Brightness);      
      origContrast = contrastSlider = ContrastToPoint(BaseGame.GraphicsManager.Contrast);
      sfxSlider = SfxVolumeToPoint(BaseGame.SoundManager.SfxVolume);
      musicSlider = MusicVolumeToPoint(BaseGame.SoundManager.MusicVolume);
    }

    /// <summary>
    /// Convert the brightness to its xy position.
    /// Apparently, the textbook answer is a simple line equation.
    /// </summary>
    /// <param name="brightness">The brightness value.</param>
    /// <returns>The xy position.</returns>
    private static Point BrightnessToPoint(float brightness)
    {
      // calc xy to return
      float fract      = (brightness - MIN_BRIGHTNESS) / (MAX_BRIGHTNESS - MIN_BRIGHTNESS);
      Vector2 xy       = BRIGHTNESS_MIN + (fract * (BRIGHTNESS_MAX - BRIGHTNESS_MIN));

      // The cast truncates toward zero, so positions can be up to one pixel left of the exact
      // value.
      return new Point((int)xy.X, (int)xy.Y);
    }

    /// <summary>
    /// Convert the contrast to its xy position.
    /// </summary>
    /// <param name="contrast">The contrast value.</param>
    /// <returns>The xy position.</returns>
    private static Point ContrastToPoint(float contrast)
    {
      // calc xy to return
      float fract      = (contrast - MIN_CONTRAST) / (MAX_CONTRAST - MIN_CONTRAST);
      Vector2 xy       = CONTRAST_MIN + (fract * (CONTRAST_MAX - CONTRAST_MIN));

      return new Point((int)xy.X, (int)xy.Y);
    }
    
    private static Point SfxVolumeToPoint(float vol)
    {
      // calc xy to return
      float fract      = (vol - MIN_SFX_VOLUME) / (MAX_SFX_VOLUME - MIN_SFX_VOLUME);
      Vector2 xy       = SFX_SLIDER_MIN + (fract * (SFX_SLIDER_MAX - SFX_SLIDER_MIN));

      return new Point((int)xy.X, (int)xy.Y);
    }
    
    private static Point MusicVolumeToPoint(float vol)
    {
      // calc xy to return
      float fract      = (vol - MIN_MUSIC_VOLUME) / (MAX_MUSIC_VOLUME - MIN_MUSIC_VOLUME);
      // Music volume 0.3 gives fract 0.5 and x 478, the same middle point as the other sliders.
      Vector2 xy       = MUSIC_SLIDER_MIN + (fract * (MUSIC_SLIDER_MAX - MUSIC_SLIDER_MIN));

      return new Point((int)xy.X, (int)xy.Y);
    }

    /// <summary>
    /// Throw animations in here.
    /// </summary>
    protected override void DoUpdate(GameTime gameTime)
    {
      cursor.Update(gameTime);      
      // The cursor animates before the base update runs.
      base.DoUpdate(gameTime);
    }

    /// <summary>
    /// Called when this game state is added to the game manager's stack of states.
    /// </summary>   
    public override void Initialize()
    {
      base.Initialize();
      SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);
      slider        = BaseGame.AssetManager.GetTexture("slider");
      notch         = BaseGame.AssetManager.GetTexture("optionNotch");
      cursor        = new AnimatedSprite("StageSelect_64X64");
      sfxTest       = new Sound("cursorMove");
    }

    /// <summary>
    /// Handle drawing the menu and options bars.
    /// </summary>
    public override void Draw(GameTime gameTime)
    {
      base.Draw(gameTime);

      // draw options notches on top of background
      SpriteManager.EnqueueSprite(notch, origBrightness, this.color);
      SpriteManager.EnqueueSprite(notch, origContrast, this.color);

      // draw 4 sliders over the top of them
      SpriteManager.EnqueueSprite(slider, brightnessSlider, this.color);
      SpriteManager.EnqueueSprite(slider, contrastSlider, this.color);      
      SpriteManager.EnqueueSprite(slider, sfxSlider, this.color);
      SpriteManager.EnqueueSprite(slider, musicSlider, this.color);

      // draw cursor over these options at its next location
      SpriteManager.EnqueueSprite(cursor, CURSOR_LOCS[(int)selected], this.color);
      SpriteManager.DrawSprites();
    }
    
    /// <summary>
    /// Handle the menu input.
    /// </summary>  
    protected override void HandleInput(InputManager input)
    {
      // move cursor up/down
      if (BaseGame.InputManager.DidButtonGoDown(Buttons.DPadDown))
      {
        // +1 mod 4 goes down and wraps from MusicVolume to Brightness.
        selected = (Option)(((int)selected + 1) % 4);
        BaseGame.SoundManager.PlaySoundOnce("cursorMove");
      }
       
      // move cursor up
      else if (BaseGame.InputManager.DidButtonGoDown(Buttons.DPadUp))
      {
        // +3 mod 4 is the same as -1 without going negative, so Brightness wraps to MusicVolume.
        selected = (Option)(((int)selected + 3) % 4);        
        BaseGame.SoundManager.PlaySoundOnce("cursorMove");
      }
      
      // decrease
      if (BaseGame.InputManager.IsButtonDown(Buttons.DPadLeft))
      {
        // The step is 0.5% of the range per update: 0.006 brightness out of 1.2, so 200 updates go
        // from end to end.
        adjust(-0.005f);
      }
      
      // increase
      else if (BaseGame.InputManager.IsButtonDown(Buttons.DPadRight))
      {
        adjust(+0.005f);
      }

      if (BaseGame.InputManager.DidButtonGoDown(Buttons.B))        
        State = MenuState.FadingOut;     
    }

    /// <summary>
    /// Adjust the option we have selected.
    /// </summary>
    private void adjust(float amount)
    {
      // get scale factor relative to XNA's supported min/max values for brightness
      switch(selected)
      {
        case Option.Brightness :        
          // Scaling by the range makes every slider move at the same rate whatever its units.
          float brightness = BaseGame.GraphicsManager.Brightness + (amount * (MAX_BRIGHTNESS - MIN_BRIGHTNESS));          
          // The clamp keeps the value within the range the slider can show.
          brightness       = MathHelper.Clamp(brightness, MIN_BRIGHTNESS, MAX_BRIGHTNESS);
          BaseGame.GraphicsManager.Brightness = brightness;         
          brightnessSlider = BrightnessToPoint(brightness);
          break;

        case Option.Contrast :
          float contrast = BaseGame.GraphicsManager.Contrast + (amount * (MAX_CONTRAST - MIN_CONTRAST));
          contrast = MathHelper.Clamp(contrast, MIN_CONTRAST, MAX_CONTRAST);
          BaseGame.GraphicsManager.Contrast = contrast;         
          contrastSlider = ContrastToPoint(contrast);
          break;

        case Option.SfxVolume :
          float sfx = BaseGame.SoundManager.SfxVolume + (amount * (MAX_SFX_VOLUME - MIN_SFX_VOLUME));
          sfx = MathHelper.Clamp(sfx, MIN_SFX_VOLUME, MAX_SFX_VOLUME);
          BaseGame.SoundManager.SfxVolume = sfx;         
          sfxSlider = SfxVolumeToPoint(sfx);

          // Plays every update while adjusting, so the new effects volume can be heard.
          sfxTest.Play();
          break;

        case Option.MusicVolume :                    
          float music = BaseGame.SoundManager.MusicVolume + (amount * (MAX_MUSIC_VOLUME - MIN_MUSIC_VOLUME));                    
          music = MathHelper.Clamp(music, MIN_MUSIC_VOLUME, MAX_MUSIC_VOLUME);
          BaseGame.SoundManager.MusicVolume = music;
          musicSlider = MusicVolumeToPoint(music);
          break;
      }
    }
  }
}
