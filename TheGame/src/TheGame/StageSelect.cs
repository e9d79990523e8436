using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Solroto;
using Solroto.Base;
using Solroto.Gameplay;
using Solroto.Gamestates;
using Solroto.Graphics;

namespace TheGame
{
  /// <summary>
  /// This state represents the level select screen.
  /// </summary>
  public class StageSelect : Menu
  {
    // dimensions of each page
    private const int ROWS      = 4;
    /// <summary>
    /// Each page is a 4x4 grid, so nodes are indexed [row, col] and the cursor's Y picks the row
    /// and X the column.
    /// </summary>
    private const int COLS      = 4;
    /// <summary>
    /// Adding a page also needs another setup_page call, its level names in StaticInit and its
    /// texture in Initialize, since those index pages[0..2] by hand.
    /// </summary>
    private const int NUM_PAGES = 3; 

    /// <summary>
    /// Defines a menu node.
    /// </summary>
    private class MenuNode
    {
      /// <summary>
      /// Screen coordinates in pixels, top left of the sprite; each kind of position sits at the
      /// same offset from its node on every page.
      /// </summary>
      public Point CursorPosition;        // position of the blinking cursor that lands on this node
      public Point StarsPosition;         // position of where to draw the stars onto this node's thumbnail
      public Point SoldierCountPosition;  // position of where to draw the soldier count onto this node's thumbnail

      public Point LockPosition;          // position of where the jet lock is drawn

      public Point GradePosition;         // position to where the grade letter is drawn at the end of a level

      /// <summary>
      /// The file name both keys the score lookup and is passed to Global.LaunchLevel; the letter
      /// before the first '.' also sets the star count.
      /// </summary>
      public string LevelName;            // the name of the level to initialize when the node is selected
    }

    /// <summary>
    /// Defines a menu page.
    /// </summary> 
    private class MenuPage
    {
      public Texture2D texture;           // the image for this page of levels

      /// <summary>
      /// The array starts full of nulls; setup_page fills every slot before anything reads it.
      /// </summary>
      public MenuNode[,] nodes = new MenuNode[ROWS, COLS];    // all the nodes for this page
    }
    
    /// <summary>
    /// Array of menu pages, one for each dataset.
    /// </summary>
    private static MenuPage[] pages;          // array of menu node data for each page    
    
    /// <summary>
    /// Index of our current page.
    /// </summary>
    private static int currentPage = 0; 

    // textures
    private AnimatedSprite botSprite;
    private Texture2D lockTexture;
    private Texture2D checkTexture;

    // sprites
    private SpriteFrameData levelStars;
    private SpriteFrameData gradeLetters;
    private SpriteFrameData soldierCounts;

    // position from which to draw the cursor
    private Point currentPosition = Point.Zero;   

    // if true, we are quitting to the main menu
    private bool quitToTitleScreen = false;

    /// <summary>
    /// Default ctor.
    /// </summary>
    public StageSelect() : base("mainMenu")
    {
    }

    /// <summary>
    /// Defines the positions in our menus.
    /// </summary>  
    private static void setup_page(out MenuPage page)
    {
      // The same layout is built for every page, so each page gets its own nodes and only the
      // level names differ between pages.
      page = new MenuPage();

      MenuNode[,] n = page.nodes;

      // Every slot must hold a node before the position lines below, or they would dereference
      // null.
      for (int i = 0; i < ROWS; i++)
        for (int j = 0; j < COLS; j++)
          n[i,j] = new MenuNode();   

      // *artwork* positions (top left)
      n[0, 0].CursorPosition    = new Point(384, 149);
      n[0, 1].CursorPosition    = new Point(596, 149);
      n[0, 2].CursorPosition    = new Point(811, 149);
      n[0, 3].CursorPosition    = new Point(1021, 149);
      n[1, 0].CursorPosition    = new Point(384, 271);
      n[1, 1].CursorPosition    = new Point(596, 271);
      n[1, 2].CursorPosition    = new Point(811, 271);
      n[1, 3].CursorPosition    = new Point(1021, 271);
      n[2, 0].CursorPosition    = new Point(384, 391);
      n[2, 1].CursorPosition    = new Point(596, 391);
      n[2, 2].CursorPosition    = new Point(811, 391);
      n[2, 3].CursorPosition    = new Point(1021, 391);
      n[3, 0].CursorPosition    = new Point(384, 514);      
      n[3, 1].CursorPosition    = new Point(596, 514);
      n[3, 2].CursorPosition    = new Point(811, 514);
      n[3, 3].CursorPosition    = new Point(1021, 514);

      // *stars* positions (top left)
      n[0, 0].StarsPosition    = new Point(425, 116);
      n[0, 1].StarsPosition    = new Point(636, 116);
      n[0, 2].StarsPosition    = new Point(847, 116);
      n[0, 3].StarsPosition    = new Point(1059, 116);
      n[1, 0].StarsPosition    = new Point(425, 238);
      n[1, 1].StarsPosition    = new Point(636, 238);
      n[1, 2].StarsPosition    = new Point(847, 238);
      n[1, 3].StarsPosition    = new Point(1059, 238);
      n[2, 0].StarsPosition    = new Point(425, 360);
      n[2, 1].StarsPosition    = new Point(636, 360);
      n[2, 2].StarsPosition    = new Point(847, 360);
      n[2, 3].StarsPosition    = new Point(1059, 360);
      n[3, 0].StarsPosition    = new Point(425, 481);      
      n[3, 1].StarsPosition    = new Point(636, 481);
      n[3, 2].StarsPosition    = new Point(847, 481);
      n[3, 3].StarsPosition    = new Point(1059, 481);

      // *soldier count* positions (top left)
      n[0, 0].SoldierCountPosition    = new Point(441, 143);
      n[0, 1].SoldierCountPosition    = new Point(652, 143);
      n[0, 2].SoldierCountPosition    = new Point(865, 143);
      n[0, 3].SoldierCountPosition    = new Point(1076, 143);
      n[1, 0].SoldierCountPosition    = new Point(441, 265);
      n[1, 1].SoldierCountPosition    = new Point(652, 265);
      n[1, 2].SoldierCountPosition    = new Point(865, 265);
      n[1, 3].SoldierCountPosition    = new Point(1076, 265);
      n[2, 0].SoldierCountPosition    = new Point(441, 385);
      n[2, 1].SoldierCountPosition    = new Point(652, 385);
      n[2, 2].SoldierCountPosition    = new Point(865, 385);
      n[2, 3].SoldierCountPosition    = new Point(1076, 385);
      n[3, 0].SoldierCountPosition    = new Point(441, 508);      
      n[3, 1].SoldierCountPosition    = new Point(652, 508);
      n[3, 2].SoldierCountPosition    = new Point(865, 508);
      n[3, 3].SoldierCountPosition    = new Point(1076, 508);

      // *locked jet* overlay positions (top left)
      n[0, 0].LockPosition    = new Point(361, 98);
      n[0, 1].LockPosition    = new Point(572, 98);
      n[0, 2].LockPosition    = new Point(783, 98);
      n[0, 3].LockPosition    = new Point(995, 98);
      n[1, 0].LockPosition    = new Point(361, 220);
      n[1, 1].LockPosition    = new Point(572, 220);
      n[1, 2].LockPosition    = new Point(783, 220);
      n[1, 3].LockPosition    = new Point(995, 220);
      n[2, 0].LockPosition    = new Point(361, 340);
      n[2, 1].LockPosition    = new Point(572, 340);
      n[2, 2].LockPosition    = new Point(783, 340);
      n[2, 3].LockPosition    = new Point(995, 340);
      n[3, 0].LockPosition    = new Point(361, 464);
      n[3, 1].LockPosition    = new Point(572, 464);
      n[3, 2].LockPosition    = new Point(783, 464);
      n[3, 3].LockPosition    = new Point(995, 464);

      // *grade letter* positions (top left)
      n[0, 0].GradePosition   = new Point(510, 121);
      n[0, 1].GradePosition   = new Point(723, 121);
      n[0, 2].GradePosition   = new Point(934, 121);
      n[0, 3].GradePosition   = new Point(1147, 121);
      n[1, 0].GradePosition   = new Point(510, 244);
      n[1, 1].GradePosition   = new Point(723, 244);
      n[1, 2].GradePosition   = new Point(934, 244);
      n[1, 3].GradePosition   = new Point(1147, 244);
      n[2, 0].GradePosition   = new Point(510, 365);
      n[2, 1].GradePosition   = new Point(723, 365);
      n[2, 2].GradePosition   = new Point(934, 365);
      n[2, 3].GradePosition   = new Point(1147, 365);
      n[3, 0].GradePosition   = new Point(510, 489);      
      n[3, 1].GradePosition   = new Point(723, 489);
      n[3, 2].GradePosition   = new Point(934, 489);
      n[3, 3].GradePosition   = new Point(1147, 489);
    }

    /// <summary>
    /// Called to setup the member variables that never change for each page.
    /// </summary>
    public static void StaticInit()
    {      
      // init the menu position data for each page
      pages = new MenuPage[NUM_PAGES];
      // The out parameter writes straight into the array slot, so pages must be allocated first
      // and StaticInit must run before Initialize or Draw touch pages.
      setup_page(out pages[0]);
      setup_page(out pages[1]);
      setup_page(out pages[2]);

      // artwork coordinates laid out in columns (x, y)
      // 1, 2, 3, 4
      // 5, 6, 7, 8
      // 9, a, b, c
      // d, e, f, g

      // PAGE 1
      // assign the names to the levels in these grids
      pages[0].nodes[0, 0].LevelName    = "LEVEL01a.level";
      // Names must match the keys the score manager uses; a name with no '.' or with '.' first
      // would make how_many_stars index out of range.
      pages[0].nodes[0, 1].LevelName    = "LEVEL01b.level";
      pages[0].nodes[0, 2].LevelName    = "LEVEL01c.level";
      pages[0].nodes[0, 3].LevelName    = "LEVEL01d.level";

      pages[0].nodes[1, 0].LevelName    = "LEVEL02a.level";
      pages[0].nodes[1, 1].LevelName    = "LEVEL02b.level";
      pages[0].nodes[1, 2].LevelName    = "LEVEL02c.level";
      pages[0].nodes[1, 3].LevelName    = "LEVEL02d.level";      

      pages[0].nodes[2, 0].LevelName    = "LEVEL03a.level";
      pages[0].nodes[2, 1].LevelName    = "LEVEL03b.level";
      pages[0].nodes[2, 2].LevelName    = "LEVEL03c.level";
      pages[0].nodes[2, 3].LevelName    = "LEVEL03d.level";

      pages[0].nodes[3, 0].LevelName    = "LEVEL04a.level";
      pages[0].nodes[3, 1].LevelName    = "LEVEL04b.level";
      pages[0].nodes[3, 2].LevelName    = "LEVEL04c.level";
      pages[0].nodes[3, 3].LevelName    = "LEVEL04d.level";

      // PAGE 2
      // assign the names to the levels in these grids      
      pages[1].nodes[0, 0].LevelName    = "LEVEL05a.level";
      pages[1].nodes[0, 1].LevelName    = "LEVEL05b.level";
      pages[1].nodes[0, 2].LevelName    = "LEVEL05c.level";
      pages[1].nodes[0, 3].LevelName    = "LEVEL05d.level";

      pages[1].nodes[1, 0].LevelName    = "LEVEL06a.level";
      pages[1].nodes[1, 1].LevelName    = "LEVEL06b.level";
      pages[1].nodes[1, 2].LevelName    = "LEVEL06c.level";
      pages[1].nodes[1, 3].LevelName    = "LEVEL06d.level";      

      pages[1].nodes[2, 0].LevelName    = "LEVEL07a.level";
      pages[1].nodes[2, 1].LevelName    = "LEVEL07b.level";
      pages[1].nodes[2, 2].LevelName    = "LEVEL07c.level";
      pages[1].nodes[2, 3].LevelName    = "LEVEL07d.level";

      pages[1].nodes[3, 0].LevelName    = "LEVEL08a.level";
      pages[1].nodes[3, 1].LevelName    = "LEVEL08b.level";
      pages[1].nodes[3, 2].LevelName    = "LEVEL08c.level";
      pages[1].nodes[3, 3].LevelName    = "LEVEL08d.level";         

      // PAGE 3
      // assign the names to the levels in these grids      
      pages[2].nodes[0, 0].LevelName    = "LEVEL09a.level";
      pages[2].nodes[0, 1].LevelName    = "LEVEL09b.level";
      pages[2].nodes[0, 2].LevelName    = "LEVEL09c.level";
      pages[2].nodes[0, 3].LevelName    = "LEVEL09d.level";

      pages[2].nodes[1, 0].LevelName    = "LEVEL10a.level";
      pages[2].nodes[1, 1].LevelName    = "LEVEL10b.level";
      pages[2].nodes[1, 2].LevelName    = "LEVEL10c.level";
      pages[2].nodes[1, 3].LevelName    = "LEVEL10d.level";      

      pages[2].nodes[2, 0].LevelName    = "LEVEL11a.level";
      pages[2].nodes[2, 1].LevelName    = "LEVEL11b.level";
      pages[2].nodes[2, 2].LevelName    = "LEVEL11c.level";
      pages[2].nodes[2, 3].LevelName    = "LEVEL11d.level";

      pages[2].nodes[3, 0].LevelName    = "LEVEL12a.level";
      pages[2].nodes[3, 1].LevelName    = "LEVEL12b.level";
      pages[2].nodes[3, 2].LevelName    = "LEVEL12c.level";
      pages[2].nodes[3, 3].LevelName    = "LEVEL12d.level";          
    }

    /// <summary>
    /// "Shuts" down the state, so it can be popped from the state manager safely.
    /// "Open Resource Handling for Games", http://create.msdn.com/en-US/education/catalog/sample/resource_handling
    /// </summary>
    public override void Shutdown()
    {
      base.Shutdown();
    }
    
    /// <summary>
    /// Called on fade out complete by menu.
    /// </summary>
    protected override void OnFadeOutComplete()
    {
      base.OnFadeOutComplete();
    }

    /// <summary>
    /// Setup this state.
    /// </summary>
    public override void Initialize()
    {
      // The managers are created after base.Initialize, replacing whatever the base may have set
      // up.
      base.Initialize();
      
      // init the event manager
      EventManager = new Solroto.Base.EventManager();

      // init the sprite manager
      SpriteManager = new SpriteManager(Solroto.BaseGame.GraphicsManager.SpriteBatch, 128);

      // create textures
      // HUD textures
      botSprite  = new AnimatedSprite("StageSelect_64X64");

      // HUD sprite sheets
      soldierCounts = Solroto.BaseGame.AssetManager.GetSpriteFrameData("soldierCount_64x64");

      // level select texture
      lockTexture  = Solroto.BaseGame.AssetManager.GetTexture("lockOverlay");

      // level select texture
      checkTexture  = Solroto.BaseGame.AssetManager.GetTexture("menuCheckMark");

      // level select text
      gradeLetters  = Solroto.BaseGame.AssetManager.GetSpriteFrameData("GradeLetter_128x128");          
      
      // set the pages to slots
      pages[0].texture  = Solroto.BaseGame.AssetManager.GetTexture("mainMenuMISSION1");
      // Textures are stored on the shared static pages, so each new StageSelect overwrites the
      // ones from the last.
      pages[1].texture  = Solroto.BaseGame.AssetManager.GetTexture("mainMenuMISSION2");
      pages[2].texture  = Solroto.BaseGame.AssetManager.GetTexture("mainMenuMISSION3");
    }

    /// <summary>
    /// Determine number of stars to draw based on level name.
    /// Star draw filter is 1 if the 'a' level, 2 if the 'b' level, 3 if the 'c' level, 4 if the 'd' level.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <returns>How many stars to draw.</returns>
    private int how_many_stars(MenuNode node)
    {      
      // Stays 0 for any letter other than a to d.
      int stars = 0;      

      // find the char preceeding ".level"
      string levelname = node.LevelName;
      // IndexOf finds the first '.', so for "LEVEL01a.level" pos is 7 and the letter is 'a'; a
      // name with no '.' gives pos -2 and the indexer throws.
      int pos          = levelname.IndexOf('.') - 1;      
      char letter      = levelname[pos];

      switch(letter)
      {
        case 'a':
          stars = 1;
          break;
        case 'b':
          stars = 2;
          break;
        case 'c':
          stars = 3;
          break;
        case 'd':
          stars = 4;
          break;                                                    
      }

      return stars;
    }

    /// <summary>
    /// Draw menu node.
    /// </summary>
    /// <param name="node">The node to draw.</param>
    private void draw_node(MenuNode node)
    {      
      // lookup this level's score info
      Solroto.Gameplay.ScoreManager.ScoreInfo info = Game1.ScoreManager.GetScoreInfo(node.LevelName);

      // Locked levels show only the lock overlay, never a grade or soldier count.
      if (info.Unlocked)
      { 
        // draw the check mark or letter grade                
        if (info.Grade == Grade.BossDefeated)
          SpriteManager.EnqueueSprite(checkTexture, node.GradePosition, this.color);
        else
          if (info.Grade != Grade.NotPlayed)
            SpriteManager.EnqueueSprite(gradeLetters.Texture, gradeLetters.Frames[(int)info.Grade].Rectangle, node.GradePosition, this.color);

        // if at least 1, draw soldier count
        if (info.Soldiers > 0)        
          SpriteManager.EnqueueSprite(soldierCounts.Texture, soldierCounts.Frames[info.Soldiers - 1].Rectangle, node.SoldierCountPosition, this.color);
      }                   
      else
        SpriteManager.EnqueueSprite(lockTexture, node.LockPosition, this.color);
    }
    
    /// <summary>
    /// Draw the current menu page of nodes.
    /// </summary>
    /// <param name="gameTime">The length of time since the last draw.</param>
    public override void Draw(GameTime gameTime)
    {      
      // The background, nodes and cursor are queued after base.Draw and are drawn only when
      // DrawSprites is called at the end.
      base.Draw(gameTime);
      
      // enqueue background image
      SpriteManager.EnqueueSprite(pages[currentPage].texture, Point.Zero, this.color);

      // enqueue each node to be drawn            
      for (int i = 0; i < ROWS; i++)
        for (int j = 0; j < COLS; j++)
          draw_node(pages[currentPage].nodes[i, j]);      

      // enqueue the bot, and draw sprites      
      Point pos = pages[currentPage].nodes[currentPosition.Y, currentPosition.X].CursorPosition;
      // Queued last so the cursor sits above the thumbnails and overlays.
      SpriteManager.EnqueueSprite(botSprite, pos, this.color);
      DrawSprites();
    }

    /// <summary>
    /// Handle cool transition to the title screen.
    /// </summary>
    /// <param name="gameTime">The length of time since the last update.</param>
    public override void Update(GameTime gameTime)
    {
      base.Update(gameTime);

      // After B, once the fade-out has popped this screen, whatever was paused under it goes too,
      // back down to the title screen.
      if (quitToTitleScreen && Solroto.BaseGame.GameStateManager.Peek() != this)
      {
        // if none of which are the title screen
        while (!(Solroto.BaseGame.GameStateManager.Peek() is TitleScreen))
        {
          // remove this current state
          GameState toPop = Solroto.BaseGame.GameStateManager.Pop();
          // Each popped state is shut down so its resources are released; this loop does not end
          // unless a TitleScreen is somewhere on the stack.
          toPop.Shutdown();          
        }
      }
    }

    /// <summary>
    /// Throw the dude's animation in here to separate out state code.
    /// </summary>
    protected override void DoUpdate(GameTime gameTime)
    {
      botSprite.Update(gameTime);
    }

    /// <summary>
    /// Play level 01 aka 0101a.
    /// </summary>
    private void play_intro()
    {
      // Launching first queues the level and starts the fade; the intro is then placed under this
      // screen so it is reached once this screen leaves.
      launch_level();
      // Pops the top state before the intro is pushed, then this screen goes back on top of the
      // intro.
      Solroto.BaseGame.GameStateManager.Pop();

      GameState g = new Intro();
      g.Initialize();
      Solroto.BaseGame.GameStateManager.Push(g);
      Solroto.BaseGame.GameStateManager.Push(this);
    }

    /// <summary>
    /// Handle the menu input.
    /// </summary>  
    protected override void HandleInput(InputManager input)
    {
      // A (launch level)
      if (input.DidButtonGoDown(Buttons.A))        
      {         
        // The first level plays the intro before it starts; every other level launches straight
        // away.
        string lvl = pages[currentPage].nodes[currentPosition.Y,currentPosition.X].LevelName;

        if (lvl == "LEVEL01a.level")
          play_intro();
        else
          launch_level();        
      }
      else
      {

      // rt bumper
      if (input.DidButtonGoDown(Buttons.RightShoulder))        
      {
        // page++        
        currentPage = ++currentPage % NUM_PAGES;
        
        // play sound
        Solroto.BaseGame.SoundManager.PlaySoundOnce("cursorMove");
      }
      
      // lt bumper
      else if (input.DidButtonGoDown(Buttons.LeftShoulder))        
      {      
        // page--           
        currentPage = (currentPage + NUM_PAGES - 1) % NUM_PAGES;
        
        // play sound
        Solroto.BaseGame.SoundManager.PlaySoundOnce("cursorMove");
      }

      // B (back to title screen)
      else if (input.DidButtonGoDown(Buttons.B))        
      {
        // Set before the fade starts.
        quitToTitleScreen = true;     
        // The page and cursor stay in static and instance fields, so they are kept while other
        // screens are pushed over this one.
        State = MenuState.FadingOut;              
      }
      
      // X (view level tutorial)
      else if (input.DidButtonGoDown(Buttons.X))        
      {
        BaseGame.PushState<Tutorial>();
      }
      
      // Y (view actionscript)
      else if (input.DidButtonGoDown(Buttons.Y))        
      {
        BaseGame.PushState<ActionList>();
      }

      // dpad left      
      else if (input.DidButtonGoDown(Buttons.DPadLeft))        
      {        
        do_move(Direction.Left);
      }
      
      // dpad right      
      else if (input.DidButtonGoDown(Buttons.DPadRight))        
      {        
        do_move(Direction.Right);
      }
      
      // dpad up      
      else if (input.DidButtonGoDown(Buttons.DPadUp))        
      {        
        do_move(Direction.Up);
      }
      
      // dpad down      
      else if (input.DidButtonGoDown(Buttons.DPadDown))        
      {        
        do_move(Direction.Down);
      }
      }        
    }

    /// <summary>
    /// Initiate a level launch.
    /// </summary>
    private void launch_level()
    {
      string lvl = pages[currentPage].nodes[currentPosition.Y,currentPosition.X].LevelName;

      // Locked levels ignore the press: no launch and no fade-out.
      if (Game1.ScoreManager.GetScoreInfo(lvl).Unlocked)
      {
        Global.LaunchLevel(lvl, Level.TransitionType.Fade);
        // Starting the fade-out is what lets Update unwind the stack back to the title screen.
        State = MenuState.FadingOut;          
      }
    }
    
    /// <summary>
    /// Move in the new direction.
    /// </summary>
    private void do_move(Direction dir)
    {   
      // play sound
      Solroto.BaseGame.SoundManager.PlaySoundOnce("cursorMove");
        
      // no matter the direction, 'roll over' if reach the upper/lower left right bounds
      switch(dir)
      {      
        case Direction.Left :                
          // Adding COLS before subtracting keeps the value non-negative: column 0 wraps to 3.
          currentPosition.X = (currentPosition.X + COLS - 1) % COLS;        
          break;

        case Direction.Right :
          // The pre-increment updates X before the modulo, so column 3 wraps to 0.
          currentPosition.X = (++currentPosition.X) % COLS;
          break;
        
        case Direction.Up :              
          // Row 0 wraps to row 3 the same way.
          currentPosition.Y = (currentPosition.Y + ROWS - 1) % ROWS;        
          break;
        
        case Direction.Down :    
          // Row 3 wraps to row 0.
          currentPosition.Y = (++currentPosition.Y) % ROWS;
          break;                                        
      }
    }

    /// <summary>
    /// Defines the possible directions the cursor can move.
    /// </summary>
    private enum Direction
    {
      Left,           // dpad left
      Right,          // dpad right
      Up,             // dpad up
      Down            // dpad down
    }
  }
}
