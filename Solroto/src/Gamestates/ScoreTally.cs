/*
 * The end-of-level score screen, run as its own game state. Initialize schedules reveals on this
 * state's EventManager: the frame at 0 s, the last star at 0.5 s, the time at 1.0 s unless
 * suppressed, the grade at 1.5 s and the prompts at 2.0 s. Each reveal sets a flag that draw_score
 * reads while building sprites. After the prompts appear, B retries and X accepts, but X only
 * works while soldiers remain. Either choice sets Choice and then pops the state.
 */
using System;
using Microsoft.Xna.Framework;
using Solroto.Base;
using Solroto.Graphics;
using Microsoft.Xna.Framework.Input;
using Solroto.Gameplay;
using Microsoft.Xna.Framework.Graphics;

namespace Solroto.Gamestates
{
	public class ScoreTally : GameState
	{
		[Flags]
		public enum SuppressFlags
		{
			None = 0x0,
			DrawTime = 0x1,
		}

		public enum UserChoice
		{
			Accept,
			Retry,
		}

		enum State
		{
			Tally,
			Prompt,
		}

		const float TALLY_TIME_INTERVAL = 0.5f;
		static readonly Point GO_POS = new Point(892, 230);
		static readonly Point AGAIN_POS = new Point(110, 230);
		static readonly Point SCORE_FRAME_POS = new Point(380, 230);
		static readonly Point GRADE_POS = new Point(658, 230);
		static readonly Point TIME_POS = new Point(528, 336);

		/// <summary>
		/// These screen positions are moved 10 pixels right by the static constructor before any
		/// use.
		/// </summary>
		static readonly Point[] star_positions = new Point[4] { new Point(460, 248), new Point(524, 248), new Point(586, 248), new Point(648, 248) };
		AnimatedSprite starSprite;
		Texture2D scoreFrameSprite;
		Texture2D checkMark;
		Texture2D tryAgainCount;
		SpriteFrameData gradeSprite;

		bool drawRetries = false;
		bool time, finalStar, drawGrade;
		bool drawTime;
		bool canContinue, canRetry;

		State state;
		Grade grade;

		public UserChoice Choice { get; private set; }

		/// <summary>
		/// This runs once per program, so 460 becomes 470 and the other stars shift in the same
		/// way.
		/// </summary>
		static ScoreTally()
		{
			const int starOffset = 10;
			for (int i = 0; i < star_positions.Length; ++i)
				star_positions[i].X += starOffset;
		}

		public ScoreTally(Grade grade, SuppressFlags flags)
		{
			this.grade = grade;
			this.state = State.Tally;

			// A set DrawTime bit suppresses the time display. drawTime is true only when that bit
			// is clear.
			this.drawTime = (flags & SuppressFlags.DrawTime) == 0;

			// This state creates its own managers, which start_tally, Draw and show_prompts use.
			EventManager = new EventManager();
			SpriteManager = new SpriteManager(BaseGame.GraphicsManager.SpriteBatch);
			SpritePlayer = new AnimatedSpritePlayer();
		}

		public override void Initialize()
		{
			base.Initialize();

			tryAgainCount = BaseGame.AssetManager.GetTexture("tryAgainCount");
			checkMark = BaseGame.AssetManager.GetTexture("scoreCheckMark_256x256");
			gradeSprite = BaseGame.AssetManager.GetSpriteFrameData("levelGrade_256x256");

			// Textures are loaded before the reveals are scheduled.
			start_tally();
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			switch (state)
			{
				case State.Prompt:
					prompt(gameTime);
					break;

				case State.Tally:
					tally(gameTime);
					break;
			}
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);

			switch (state)
			{
				case State.Tally:
					draw_score();
					break;

				case State.Prompt:
					draw_score();
					break;
			}

			SpritePlayer.Draw(SpriteManager);
			SpriteManager.DrawSprites();
		}

		void HandleInput()
		{
			InputManager inputManager = BaseGame.InputManager;
			// B is tested first, so if both buttons go down in the same frame, retry wins.
			if (inputManager.DidButtonGoDown(Buttons.B) && canRetry)
			{
				// Choice is set before Pop so that whoever reads Choice afterwards sees the
				// selection.
				Choice = UserChoice.Retry;
				Shutdown();
				BaseGame.GameStateManager.Pop();
			}
			else if (inputManager.DidButtonGoDown(Buttons.X) && canContinue)
			{
				Choice = UserChoice.Accept;
				Shutdown();
				BaseGame.GameStateManager.Pop();
			}
		}

		void draw_score()
		{
			// Draw number of stars earned so far the first time you view this state
			if (scoreFrameSprite != null)
			{
				// All but the last earned star are drawn as soon as the frame appears. The last
				// one waits for place_star. With 3 stars, slots 0 and 1 show at once and slot 2
				// shows after 0.5 s.
				int numStars = Global.CalculateCurrentStar(Global.CurrentScene.Filename);
				SpriteManager.EnqueueSprite(scoreFrameSprite, SCORE_FRAME_POS);
				for (int i = 0; i < numStars - 1; ++i)
				{
					SpriteManager.EnqueueSprite(starSprite, star_positions[i]);
				}

				if (finalStar)
					SpriteManager.EnqueueSprite(starSprite, star_positions[numStars - 1]);
			}

			if (drawGrade)
			{
				if (grade == Grade.BossDefeated)
					SpriteManager.EnqueueSprite(checkMark, GRADE_POS);
				else
					SpriteManager.EnqueueSprite(gradeSprite.Texture, gradeSprite.Frames[(int)grade].Rectangle, GRADE_POS);
			}
			
			DrawSprites();

			if (time)
			{
				SpriteManager.EnqueueText(Global.TimerFont, "TIME LEFT:\n" + Global.BuildTimerString(Global.TimeLeft), TIME_POS);

				// Time to beat
				Point parTimeTextPos = TIME_POS;
				// The best-time text sits 64 pixels below the time-left text.
				parTimeTextPos.Y += 64;

				SpriteManager.EnqueueText(Global.TimerFont, "BEST TIME:\n" + Global.BuildTimerString(TimeSpan.FromSeconds(Global.CurrentScene.ParTime)), parTimeTextPos);
			}
		}

		void prompt(GameTime gameTime)
		{
			HandleInput();
			if (starSprite != null)
			{
				starSprite.Update(gameTime);
			}
		}

		void place_frame()
		{
			scoreFrameSprite = BaseGame.AssetManager.GetTexture("endStagePOPUP");
			starSprite = new AnimatedSprite("levelStar_64x64");
			BaseGame.SoundManager.PlaySoundOnce("beep2");
		}

		void place_star()
		{
			finalStar = true;

			BaseGame.SoundManager.PlaySoundOnce("beep2");
		}

		void place_grade()
		{
			drawGrade = true;

			BaseGame.SoundManager.PlaySoundOnce("beep2");
		}

		void place_time()
		{
			BaseGame.SoundManager.PlaySoundOnce("beep2");
			time = true;
		}

		void start_tally()
		{
			// Continuing needs at least one soldier left, while retrying is always offered.
			canContinue = Global.SoldierCount > 0;
			canRetry = true;

			// Each reveal is timed from when the tally starts, in steps of 0.5 s.
			EventManager.ScheduleEvent(new TimerCallback(place_frame), 0.0f);
			EventManager.ScheduleEvent(new TimerCallback(place_star), TALLY_TIME_INTERVAL);

			if (drawTime)
				EventManager.ScheduleEvent(new TimerCallback(place_time), TALLY_TIME_INTERVAL * 2.0f);

			EventManager.ScheduleEvent(new TimerCallback(place_grade), TALLY_TIME_INTERVAL * 3.0f);
			EventManager.ScheduleEvent(new TimerCallback(show_prompts), TALLY_TIME_INTERVAL * 4.0f);
		}

		void show_prompts()
		{
			if (canRetry)
			{
				drawRetries = true;

				SpritePlayer.PlaySprite(
					"AgainPrompt_256x256",
					AGAIN_POS,
					true
				);
			}

			if (canContinue)
			{
				SpritePlayer.PlaySprite(
					"GoPrompt_256x256",
					GO_POS,
					true
				);
			}

			// Switching to Prompt is what lets Update start handling input.
			state = State.Prompt;
		}

		void tally(GameTime gameTime)
		{
			// update the animated star sprite
			if (starSprite != null)
				starSprite.Update(gameTime);
		}
	}
}
