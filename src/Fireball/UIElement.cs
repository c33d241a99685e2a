/*
 * Draws and animates one on-screen interface widget of the BrivoLor game, such as a meter, score
 * readout, combo popup, menu page or credit line, chosen by its UIElementType. A dormant instance
 * comes to life through one of the Create overloads, which store position, type, sort key and
 * owner and then call Initialize to reset fading and animation fields and pick per-type timings;
 * combo meters also need PostInitialize once total and tex_index are set. Each frame Update fades
 * alpha in or out, advances the anim_state fields for the current type and reads shared game
 * state, and Draw dispatches to a per-type routine that renders through the game's sprite batch
 * and fonts. When a fade-out started by FadeAndDie reaches zero alpha, the element marks itself
 * dead and decrements its owner's element count in the game's ui_manager. The string and box
 * helpers at the end turn alignment, shadow, outline and alpha settings into SpriteBatch calls.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Fireball
{
    /// <summary>
    /// Instances are reused: alive marks whether the slot is in use, and each Create call
    /// overwrites the previous widget's settings, except total, tex_index and anim_state5, which
    /// Initialize leaves alone.
    /// </summary>
    public class UIElement
    {
        /// <summary>
        /// Shared game object; Update and every draw routine read and write its state (scores, menu
        /// selection, textures, fonts, sprite batch) through this reference.
        /// </summary>
        BrivoLor game;
        /// <summary>
        /// Set by Create; nothing in this class reads it.
        /// </summary>
        public int element_num; //Differentiates between UI elements
        public UIElementType type;
        /// <summary>
        /// Sort key passed to Create; not used within this class.
        /// </summary>
        public int sort;

        /// <summary>
        /// alive turns true in Initialize and false once a FadeAndDie fade reaches zero alpha; menu
        /// is cleared in Initialize and read nowhere here.
        /// </summary>
        public bool alive, menu;
        public Vector2 position;
        public float rotation;
        /// <summary>
        /// Multiplied into each colour's alpha byte by the draw helpers, so 0 hides the element
        /// entirely and 1 lets alpha_mod pass through unchanged.
        /// </summary>
        public float alpha; // 0 - 1
        /// <summary>
        /// Also indexes game.ui_manager when the element dies, so it must be a valid index there.
        /// </summary>
        public int owner; //Player this belongs to/shows info for

        /// <summary>
        /// fade_in true makes Update raise alpha toward 1 and false lowers it toward 0; fade_die
        /// decides whether reaching 0 kills the element; done_fading is reset in Initialize but not
        /// otherwise used here.
        /// </summary>
        public bool fade_in;
        public bool fade_die;
        public bool done_fading;
        /// <summary>
        /// With Update's fixed 1/60-second step, a fade_speed of 4 moves alpha by about 0.067 per
        /// call, so a full fade takes 15 calls.
        /// </summary>
        public float fade_speed; // alpha/sec
        /// <summary>
        /// General animation slots whose meaning depends on type: anim_state is usually a phase
        /// wrapped into 0 to 2π, anim_state2 the derived 0 to 1 pulse, and anim_state3 and
        /// anim_state4 progress, flash or delay values that Update moves toward their rest value on
        /// each call.
        /// </summary>
        public float anim_state;
        public float anim_state2;
        public float anim_state3;
        public float anim_state4;
        public float anim_state5;
        /// <summary>
        /// Text drawn by the text-based types; the base Create resets all three to empty before the
        /// string overloads fill them.
        /// </summary>
        public string display_string, display_string2, display_string3;
        public bool unlocked;
        /// <summary>
        /// Seconds left before the element starts fading out; -1 means no timer for the text and
        /// credit types, which only count down while it is above -1.
        /// </summary>
        public float death_timer;

        /// <summary>
        /// Both are reset in Initialize; DrawPauseMenu declares a local of its own named paused, so
        /// this field is not what it reads.
        /// </summary>
        public bool flash, paused;
        /// <summary>
        /// For SCORE_TOTAL, the last game.score_total seen, used to detect increases; for the combo
        /// types, the combo count set by the caller, which feeds PostInitialize's timer and the
        /// draw scale.
        /// </summary>
        public long total;
        /// <summary>
        /// For the combo types, the chain multiplier shown as "Nx Chain!" when above 1;
        /// DrawHowToPlay overwrites it with the current page index on every draw.
        /// </summary>
        public int tex_index;

        /// <summary>
        /// Pixels above a combo number where its label sits, multiplied by the number's scale so
        /// the label clears it as the number grows; at scale 1.5 the label sits 63 pixels up.
        /// </summary>
        public const float UPGRADE_OFFSET = 42.0f;

        /// <summary>
        /// Starts dormant: nothing is drawn or counted for this element until Create calls
        /// Initialize.
        /// </summary>
        public UIElement(BrivoLor g)
        {
            game = g;
            alive = false;
        }

        /// <summary>
        /// The one-, two- and three-string forms call the base Create first because it blanks all
        /// three strings; setting them before that call would lose them.
        /// </summary>
        public void Create(Vector2 pos, int e_num, int s, UIElementType ut, int o, string s1)
        {
            Create(pos, e_num, s, ut, o);
            display_string = s1;
        }

        public void Create(Vector2 pos, int e_num, int s, UIElementType ut, int o, string s1, string s2)
        {
            Create(pos, e_num, s, ut, o);
            display_string = s1;
            display_string2 = s2;
        }

        public void Create(Vector2 pos, int e_num, int s, UIElementType ut, int o, string s1, string s2, string s3)
        {
            Create(pos, e_num, s, ut, o);
            display_string = s1;
            display_string2 = s2;
            display_string3 = s3;
        }
           
        /// <summary>
        /// Stores placement and ownership, clears the strings and then runs Initialize; type must
        /// be stored before Initialize because its switch picks per-type timings from it.
        /// </summary>
        public void Create(Vector2 pos, int e_num, int s, UIElementType ut, int o)
        {
            position = pos;
            type = ut;
            element_num = e_num;
            sort = s;
            display_string = "";
            display_string2 = "";
            display_string3 = "";
            owner = o;

            Initialize();
        }
        /// <summary>
        /// Brings the element to life with alpha 0 fading in at the default 4 per second,
        /// anim_state through anim_state4 and rotation at zero and no death timer, then adjusts for
        /// the type. It does not touch total, tex_index, anim_state5 or the strings.
        /// </summary>
        public void Initialize()
        {
            alive = true;
            menu = false;
            unlocked = true;
            alpha = 0.0f;
            fade_in = true;
            fade_die = false;
            done_fading = false;
            flash = false;
            paused = true;
            fade_speed = 4.0f;

            anim_state = 0;
            anim_state2 = 0;
            anim_state3 = 0;
            anim_state4 = 0;
            rotation = 0;
            death_timer = -1.0f;

            // Per-type overrides: the boost meter fades in twice as fast (8 calls), the level-up
            // banner takes a full 60 calls, and combo meters get a 0.8-second default lifetime
            // that PostInitialize replaces.
            switch (type)
            {
                case UIElementType.BOOST_METER:
                    fade_speed = 8.0f;
                    break;
                case UIElementType.LEVEL_UP:
                    fade_speed = 1.0f;
                    break;
                case UIElementType.COMBO_METER:
                case UIElementType.COMBO_METER2:
                    death_timer = 0.8f;
                    break;
                default:
                    break;
            }
        }

        //Called after setting the display string
        public void PostInitialize()
        {
            // Combo lifetime grows with the combo: 0.8 s plus 0.1 s for each full 5 in total
            // (integer division) plus 0.3 s when tex_index is above 1. For total 23 and tex_index
            // 3 that is 0.8 + 0.4 + 0.3 = 1.5 s, or 90 Update calls. It reads total and tex_index,
            // so set them before calling this.
            switch (type)
            {
                case UIElementType.COMBO_METER:
                case UIElementType.COMBO_METER2:
                    death_timer = 0.8f + (total / 5) * 0.1f + (tex_index > 1 ? 0.3f : 0.0f);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Advances one frame. Every step size here assumes a fixed 1/60-second frame (0.01666666),
        /// so calling Update at another rate changes all timings. Fading runs first and the
        /// per-type animation second, so a FadeAndDie triggered in the switch takes effect on the
        /// next call.
        /// </summary>
        public void Update()
        {
            if (fade_in == true)
            {
                // Math.Min stops the fade-in at exactly 1; with fade_speed 4 alpha goes 0.067,
                // 0.133 and so on, reaching 1 on the fifteenth call.
                if (alpha < 1.0f)
                    alpha = Math.Min(1.0f, alpha + fade_speed * 0.01666666f);
            }
            else if (alpha > 0)
            {
                // Math.Max clamps at exactly 0, which lets the else branch below see the end of
                // the fade on the following call.
                alpha = Math.Max(0.0f, alpha - fade_speed * 0.01666666f);
            }
            else
            {
                // Death happens only once alpha has reached 0 with fade_in off; checking alive
                // keeps the owner's num_elements from being decremented again on later calls.
                if (fade_die == true && alive == true)
                {
                    alive = false;
                    game.ui_manager[owner].num_elements--;
                }
            }
            
            switch(type)
            {
                // anim_state3 is the ring fill fraction: the challenge speed value in challenge
                // mode, otherwise kills over goal, so 30 of 40 kills gives 0.75. The float cast
                // keeps the division from truncating to 0.
                case UIElementType.LEVEL_PROGRESS :
                    if (game.challenge > -1)
                    {
                        anim_state3 = game.c_speed;
                    }
                    else
                    {
                        anim_state3 = (float)game.enemies_killed / game.d_kill_goal;
                    }

                    // During WAVE_DONE anim_state4 is pinned to 1 and the pulse runs three times
                    // faster (about 42 calls per cycle instead of 126). After the decay below it
                    // settles near 0.983 on each call, which DrawLevelProgress treats as a full
                    // ring; once that state ends it falls to 0 over about 60 calls.
                    if (game.sub_state == (int)GameSubState.WAVE_DONE)
                    {
                        anim_state4 = 1.0f;
                        anim_state = (anim_state + 0.15f) % (2.0f * (float)(Math.PI));
                    }
                    else
                    {
                        anim_state = (anim_state + 0.05f) % (2.0f * (float)(Math.PI));
                    }

                    anim_state4 = Math.Max(0.0f, anim_state4 - 0.03333333f * 0.5f);
                    // Sine of the phase mapped into 0 to 1; most draw routines use it as the
                    // pulsing colour blend.
                    anim_state2 = 0.5f + (float)(Math.Sin(anim_state) * 0.5);
                    break;
                case UIElementType.BOOST_METER :
                    // While player 0 boosts, anim_state4 gains 0.1 and then loses about 0.0167, a
                    // net rise of about 0.083 per call, and the pulse doubles in speed; when
                    // boosting stops the glow drains over 60 calls. Only player 0's boost is read.
                    if (game.player_manager.player[0].boosting)
                    {
                        anim_state4 = Math.Min(1.0f, anim_state4 + 0.1f);
                        anim_state = (anim_state + 0.1f) % (2.0f * (float)(Math.PI));
                    }
                    else
                    {
                        anim_state = (anim_state + 0.05f) % (2.0f * (float)(Math.PI));
                    }

                    // The bar fill comes straight from the player's boost_meter; DrawBoostMeter
                    // lays the bar out for values from 0 to 1.
                    anim_state3 = game.player_manager.player[0].boost_meter;
                    anim_state4 = Math.Max(0.0f, anim_state4 - 0.03333333f * 0.5f);
                    // This element also decays the game-wide boost_up highlight by about 0.0167
                    // per call, so it drains from 1 to 0 over 60 calls while a boost meter is
                    // being updated.
                    game.boost_up = Math.Max(0.0f, game.boost_up - 0.03333333f * 0.5f);
                    
                    anim_state2 = 0.5f + (float)(Math.Sin(anim_state) * 0.5);
                    break;
                case UIElementType.SCORE_TOTAL :

                    anim_state = (anim_state + 0.05f) % (2.0f * (float)(Math.PI));
                    anim_state2 = 0.5f + (float)(Math.Sin(anim_state) * 0.5);
                    // Any rise in game.score_total since the previous call restarts the flash:
                    // anim_state3 is set to 1, the decay below brings it to 0.95 on the same call,
                    // and it reaches 0 after 20 calls. total then records the new score.
                    if (game.score_total > total)
                    {
                        anim_state3 = 1.0f;
                    }
                    total = game.score_total;
                    anim_state3 = Math.Max(0.0f, anim_state3 - 0.05f);
                    break;
                case UIElementType.COMBO_METER :
                case UIElementType.COMBO_METER2:
                    // Counts death_timer down to 0 and starts the fade-out there; the Math.Max
                    // clamp makes the exact == 0 test reachable. FadeAndDie runs again on each
                    // later call until the element dies, which only repeats the same flag
                    // settings. anim_state grows by 0.004 per call, enlarging the drawn number by
                    // 0.24 per second.
                    death_timer = Math.Max(0.0f, death_timer - 0.01666666f);
                    if (death_timer == 0.0f)
                    {
                        FadeAndDie();
                    }
                    anim_state += 0.004f;
                    break;
                case UIElementType.PAUSE_MENU:
                    // Pulse period is 2π / 0.025, about 251 calls; anim_state3 and anim_state4
                    // decay by 0.05 per call, so a value set to 1 elsewhere dies out in 20 calls.
                    anim_state = (anim_state + 0.0166666f * 1.5f) % (2.0f * (float)(Math.PI));
                    anim_state2 = 0.5f + (float)(Math.Sin(anim_state) * 0.5);
                    anim_state3 = Math.Max(0.0f, anim_state3 - 0.05f);
                    anim_state4 = Math.Max(0.0f, anim_state4 - 0.05f);
                    break;
                case UIElementType.HOW_TO_PLAY:
                    // Pulse period is 2π / 0.05, about 126 calls; anim_state3 and anim_state4
                    // decay by 1/30 per call, so a value of 1 lasts 30 calls.
                    anim_state = (anim_state + 0.0166666f * 3.0f) % (2.0f * (float)(Math.PI));
                    anim_state2 = 0.5f + (float)(Math.Sin(anim_state) * 0.5);
                    anim_state3 = Math.Max(0.0f, anim_state3 - 0.03333333f);
                    anim_state4 = Math.Max(0.0f, anim_state4 - 0.03333333f);
                    break;
                case UIElementType.LEVEL_UP:

                    // Two phases. First anim_state3 grows by 0.0008 per call until it reaches 0.07
                    // (about 88 calls); then anim_state4 jumps to 1 and fade_speed becomes 2, so
                    // the later fade-out takes 30 calls. Next, anim_state4 drains over 60 calls
                    // while anim_state3 keeps growing, and when it hits 0 the banner fades and
                    // dies. The >= test copes with float steps never landing exactly on 0.07.
                    if (anim_state3 < 0.07f)
                    {
                        anim_state3 += 0.0008f;
                        if (anim_state3 >= 0.07f)
                        {
                            anim_state4 = 1.0f;
                            fade_speed = 2.0f;
                        }
                    }
                    else
                    {
                        anim_state4 = Math.Max(0.0f, anim_state4 - 0.01666666f);
                        anim_state3 += 0.0008f;
                        if (anim_state4 == 0.0f)
                        {
                            FadeAndDie();
                        }
                    }
                    break;
                case UIElementType.FIREBALL:
                    anim_state = (anim_state + 0.0166666f * 3.0f) % (2.0f * (float)(Math.PI));
                    anim_state2 = 0.5f + (float)(Math.Sin(anim_state) * 0.5);
                    break;
                case UIElementType.BRIVOLORS:
                    anim_state = (anim_state + 0.0166666f * 3.0f) % (2.0f * (float)(Math.PI));
                    anim_state2 = 0.5f + (float)(Math.Sin(anim_state) * 0.5);
                    break;
                case UIElementType.MAIN_MENU:
                case UIElementType.DIFFICULTY_SELECT:
                    anim_state = (anim_state + 0.0166666f * 3.0f) % (2.0f * (float)(Math.PI));
                    anim_state2 = 0.5f + (float)(Math.Sin(anim_state) * 0.5);
                    anim_state3 = Math.Max(0.0f, anim_state3 - 0.05f);
                    anim_state4 = Math.Max(0.0f, anim_state4 - 0.05f);
                    break;
                case UIElementType.JUST_TEXT:
                case UIElementType.JUST_TEXT_MINOR:
                    anim_state = (anim_state + 0.0166666f * 3.0f) % (2.0f * (float)(Math.PI));
                    anim_state2 = 0.5f + (float)(Math.Sin(anim_state) * 0.5);
                    anim_state3 = Math.Max(0.0f, anim_state3 - 0.05f);
                    anim_state4 = Math.Max(0.0f, anim_state4 - 0.05f);
                    // Text items only expire when a caller has set death_timer above -1;
                    // Initialize's -1 keeps them alive until FadeAndDie is called.
                    if (death_timer > -1.0f)
                    {
                        death_timer = Math.Max(0.0f, death_timer - 0.01666666f);
                        if (death_timer == 0.0f)
                        {
                            FadeAndDie();
                        }
                    }
                    break;
                case UIElementType.CREDIT:
                case UIElementType.CREDIT_TITLE:
                    anim_state = (anim_state + 0.0166666f * 3.0f) % (2.0f * (float)(Math.PI));
                    anim_state2 = 0.5f + (float)(Math.Sin(anim_state) * 0.5);
                    // anim_state4 acts as a start delay in seconds set by the caller: while it is
                    // above 0, alpha is forced back to 0 after the fade step, so the line stays
                    // hidden and still. Once it reaches 0 the line scrolls up 0.75 pixels per call
                    // (45 per second) and the ordinary fade-in proceeds.
                    anim_state4 = Math.Max(0.0f, anim_state4 - 0.01666666f);
                    if (anim_state4 <= 0.0f)
                    {
                        position.Y -= 3.0f / 4.0f;
                    }
                    else
                    {
                        alpha = 0;
                    }
                    if (death_timer > -1.0f)
                    {
                        death_timer = Math.Max(0.0f, death_timer - 0.01666666f);
                        if (death_timer == 0.0f)
                        {
                            FadeAndDie();
                        }
                    }
                    break;
                case UIElementType.WAVE_SELECT:
                case UIElementType.CHALLENGE_SELECT:
                    anim_state = (anim_state + 0.0166666f * 3.0f) % (2.0f * (float)(Math.PI));
                    anim_state2 = 0.5f + (float)(Math.Sin(anim_state) * 0.5);
                    // anim_state3 eases toward 1 while game.show_challenge_info is set and back
                    // toward 0 otherwise, 0.05 per call, so the crossfade takes 20 calls; the draw
                    // routines use it to fade the info panel in and the scoreboard title out.
                    if (game.show_challenge_info == true)
                    {
                        anim_state3 = Math.Min(1.0f, anim_state3 + 0.03333333f * 1.5f);
                    }
                    else
                    {
                        anim_state3 = Math.Max(0.0f, anim_state3 - 0.03333333f * 1.5f);
                    }
                    anim_state4 = Math.Max(0.0f, anim_state4 - 0.03333333f);
                    break;
                default :
                    break;
            }
        }

        /// <summary>
        /// Only sets flags; the fade and the death happen in later Update calls at the element's
        /// current fade_speed.
        /// </summary>
        public void FadeAndDie()
        {
            fade_die = true;
            fade_in = false;
        }

        /// <summary>
        /// Routes to one routine per type; types without a case draw nothing. All routines call
        /// into game.sprite_batch, so Draw must run between its Begin and End calls as SpriteBatch
        /// requires.
        /// </summary>
        public void Draw()
        {
            switch (type)
            {
                case UIElementType.LEVEL_PROGRESS:
                    DrawLevelProgress();
                    break;
                case UIElementType.BOOST_METER :
                    DrawBoostMeter();
                    break;
                case UIElementType.SCORE_TOTAL :
                    DrawScoreTotal();
                    break;
                case UIElementType.COMBO_METER:
                    DrawComboMeter();
                    break;
                case UIElementType.COMBO_METER2 :
                    DrawComboMeter2();
                    break;
                case UIElementType.LEVEL_UP :
                    DrawLevelUp();
                    break;
                case UIElementType.PAUSE_MENU :
                    DrawPauseMenu();
                    break;
                case UIElementType.FIREBALL:
                    DrawFireball();
                    break;
                case UIElementType.BRIVOLORS :
                    DrawBrivolors();
                    break;
                case UIElementType.DIFFICULTY_SELECT:
                    DrawDifficultySelect();
                    break;
                case UIElementType.MAIN_MENU:
                    DrawMainMenu();
                    break;
                case UIElementType.JUST_TEXT:
                    DrawJustText();
                    break;
                case UIElementType.JUST_TEXT_MINOR:
                    DrawJustTextMinor();
                    break;
                case UIElementType.CREDIT:
                    DrawCredit();
                    break;
                case UIElementType.CREDIT_TITLE:
                    DrawCreditTitle();
                    break;
                case UIElementType.WAVE_SELECT:
                    DrawWaveSelect();
                    break;
                case UIElementType.CHALLENGE_SELECT:
                    DrawChallengeSelect();
                    break;
                case UIElementType.HOW_TO_PLAY:
                    DrawHowToPlay();
                    break;
                default :
                    break;
            }
        }

        /// <summary>
        /// Shows the page named by game.how_to_play_stage: that value picks the texture index, the
        /// "Part" number (index + 1), the bottom prompt and which set of three columns is drawn.
        /// The picture sits 80 pixels above position, with the title and prompt 240 above and
        /// below.
        /// </summary>
        public void DrawHowToPlay()
        {
            Color temp = Color.White;
            temp.A = (byte)(alpha * 255.0f);

            tex_index = game.how_to_play_stage;

            game.sprite_batch.Draw(game.textures[tex_index],
              position - Vector2.UnitY * 80.0f,
              null, temp,
              0.0f, game.texture_centers[tex_index],
              1.0f, SpriteEffects.None, 0.0f);

            //Title
            Vector2 v = Vector2.UnitY * 240.0f;
            // Most text colours here blend only halfway (anim_state2 × 0.5) between two shades, a
            // gentler pulse than the full blend some highlights use.
            temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            Color temp2 = game.C_blue1;
            DrawStringSmallShadow("HOW TO PLAY - Part " + (tex_index+1).ToString(), position - v, 1.0f, StringOffset.CENTER, temp, temp2, 255.0f);
            DrawStringSmallShadow(tex_index == 1 ? "A - Done   B - Previous" : "A - Next", position + v, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);

            Color temp3 = Color.Lerp(game.C_orange5, game.C_orange6, anim_state2 * 0.5f);
            Color temp4 = game.C_orange3;

            // Columns sit 340 pixels left, at the centre and 340 right; each has a heading 80
            // pixels below position and two lines at 80 × 1.7 = 136 and 80 × 2.2 = 176.
            Vector2 v2 = Vector2.UnitX * 340.0f;
            v = Vector2.UnitY * 80.0f;
            float scale = 1.7f, scale2 = 2.2f;
            if (tex_index == 0)
            {
                DrawStringSmallShadow("DODGE", position + v - v2, 1.5f, StringOffset.CENTER, temp3, temp4, 255.0f);
                DrawStringSmallShadow("Enemies kill you", position + v * scale - v2, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
                DrawStringSmallShadow("Don't get hit", position + v * scale2 - v2, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);

                DrawStringSmallShadow("TRIGGER", position + v, 1.5f, StringOffset.CENTER, temp3, temp4, 255.0f);
                DrawStringSmallShadow("Get close to Bombs", position + v * scale, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
                DrawStringSmallShadow("But don't hit them", position + v * scale2, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);

                DrawStringSmallShadow("DESTROY", position + v + v2, 1.5f, StringOffset.CENTER, temp3, temp4, 255.0f);
                DrawStringSmallShadow("Bombs explode", position + v * scale + v2, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
                DrawStringSmallShadow("Kill enemies, not you", position + v * scale2 + v2, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            }
            else
            {
                DrawStringSmallShadow("BOOST", position + v - v2, 1.5f, StringOffset.CENTER, temp3, temp4, 255.0f);
                DrawStringSmallShadow("Move really fast", position + v * scale - v2, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
                DrawStringSmallShadow("Hold A/RT/LT", position + v * scale2 - v2, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);

                DrawStringSmallShadow("BIG COMBOS", position + v, 1.5f, StringOffset.CENTER, temp3, temp4, 255.0f);
                DrawStringSmallShadow("Exponential scoring", position + v * scale, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
                DrawStringSmallShadow("50+ makes Nova", position + v * scale2, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);

                DrawStringSmallShadow("NOVAS", position + v + v2, 1.5f, StringOffset.CENTER, temp3, temp4, 255.0f);
                DrawStringSmallShadow("Huge explosion", position + v * scale + v2, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
                DrawStringSmallShadow("Touch to detonate", position + v * scale2 + v2, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            }
        }

        /// <summary>
        /// Left half lists the eight starting waves with prompts; right half shows the ten-row
        /// scoreboard and, faded by anim_state3, the info panel, drawn last so it covers the board.
        /// </summary>
        public void DrawWaveSelect()
        {
            Color temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            Color temp2 = game.C_blue1;
            DrawStringLargeShadow("WAVES", position - Vector2.UnitY * 280.0f + Vector2.UnitX * 200.0f, 1.0f, StringOffset.CENTER, temp, temp2, 255.0f);

            Vector2 v = position + Vector2.UnitX * (-420.0f) - Vector2.UnitY * 5.0f;
            Vector2 v2 = Vector2.UnitY * 50.0f;
            int i;
            // Rows are 50 pixels apart with offsets −3.5 to 3.5, so the eight entries are centred
            // on v from −175 to +175. Entries past stats.high_wave_unlocked are drawn faded, and
            // the one matching menu_selection is highlighted.
            for (i = 0; i < 8; i++)
            {
                DrawSmallMessageHighlightFade("Wave " + (i + 1).ToString(), v + v2 * (-3.5f + i), game.menu_selection == i, i > game.stats.high_wave_unlocked);
            }

            temp = Color.Lerp(game.C_blue4, game.C_blue5, anim_state2);
            DrawStringSmallShadow(game.player_name, v - v2 * 5.5f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            temp2 = game.C_blue1;
            DrawStringSmallShadow("STARTING WAVE", v - v2 * 4.5f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            DrawStringSmallShadow("  A - Select   B - Back", v + v2 * 4.5f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            DrawStringSmallShadow(" RB - Info", v + v2 * 5.25f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);

            //Scoreboard stuff
            v = position + Vector2.UnitX * 200.0f + Vector2.UnitY * 20.0f;
            v2 = Vector2.UnitY * 44.0f;
            Color temp3 = Color.Lerp(game.C_blue4, game.C_blue5, anim_state2 * 0.5f);
            // Ten rows 44 pixels apart. Each odd row gets a stripe one row tall, from offset −5+i
            // to −4+i, and that row's text is centred at −4.5+i, the middle of the stripe. The
            // rank column stays blank when the row's score is 0 or less.
            for (i = 0; i < 10; i++)
            {
                if (i % 2 == 1)
                {
                    DrawBoxGradientUpDown(game.C_blue2, v + v2 * (-5.0f + i) - Vector2.UnitX * 455.0f, v + v2 * (-4.0f + i) + Vector2.UnitX * 375.0f, 192);
                }

                DrawStringSmall(game.sb_scores[i] > 0 ? game.sb_rank[i].ToString() : "", v + v2 * (-4.5f + i) - Vector2.UnitX * 410.0f, 0.75f, StringOffset.CENTER, temp, 255.0f);
                DrawStringSmallShadow(game.sb_names[i], v + v2 * (-4.5f + i) - Vector2.UnitX * 365.0f, 0.75f, StringOffset.LEFT, temp, temp2, 255.0f);
                DrawStringSmallShadow(game.ConvertToScore(game.sb_scores[i]), v + v2 * (-4.5f + i) + Vector2.UnitX * 300.0f, 0.75f, StringOffset.RIGHT, temp, temp2, 255.0f);
                DrawStringSmallShadow(game.sb_combos[i].ToString(), v + v2 * (-4.5f + i) + Vector2.UnitX * 370.0f, 0.75f, StringOffset.RIGHT, temp3, temp2, 255.0f);
            }
            DrawStringSmallShadow("Combo", v + v2 * (-5.5f) + Vector2.UnitX * 370.0f, 0.75f, StringOffset.RIGHT, temp3, temp2, 255.0f);

            temp = Color.Lerp(game.C_orange5, game.C_orange6, anim_state2 * 0.5f);
            temp2 = game.C_orange3;
            // The scoreboard title fades out as the info panel fades in, using 1 − anim_state3.
            DrawStringSmallShadow(game.GetScoreboardName(game.sb_state), v - v2 * 5.6f, 1.0f, StringOffset.CENTER, temp, temp2, 255.0f * (1.0f - anim_state3));

            temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            temp2 = game.C_blue1;
            // Prompts that do nothing in the current state are drawn without a shadow at alpha 64:
            // Filter when allow_filter is off, Find Me while sb_state is 0.
            if (game.allow_filter == true)
            {
                DrawStringSmallShadow("X - Filter", v + v2 * 5.6f - Vector2.UnitX * 280.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            }
            else
            {
                DrawStringSmall("X - Filter", v + v2 * 5.6f - Vector2.UnitX * 280.0f, 0.75f, StringOffset.CENTER, temp, 64.0f);
            }
            if (game.sb_state == 0)
            {
                DrawStringSmall("Y - Find Me", v + v2 * 5.6f - Vector2.UnitX * 120.0f, 0.75f, StringOffset.CENTER, temp, 64.0f);
            }
            else
            {
                DrawStringSmallShadow("Y - Find Me", v + v2 * 5.6f - Vector2.UnitX * 120.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            }
            DrawStringSmallShadow("RT/LT - Page Dn/Up", v + v2 * 5.6f + Vector2.UnitX * 120.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);

            DrawWaveInfo(v - v2 * 4.9f, anim_state3);
        }

        public void DrawWaveInfo(Vector2 pos, float fade)
        {
            Color temp = game.C_blue2;
            temp.A = (byte)(224 * alpha * fade);
            game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4],
              pos,
              null, temp,
              (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4],
              1.5f, SpriteEffects.None, 0.0f);

            temp = Color.Lerp(game.C_orange5, game.C_orange6, anim_state2 * 0.5f);
            Color temp2 = game.C_orange2;
            DrawStringSmallShadow(game.desc_waves1, pos - Vector2.UnitY * 18.0f, 0.9f, StringOffset.CENTER, temp, temp2, 255.0f * fade);
            DrawStringSmallShadow(game.desc_waves2, pos + Vector2.UnitY * 18.0f, 0.9f, StringOffset.CENTER, temp, temp2, 255.0f * fade);

            pos = pos + Vector2.UnitY * 280.0f;
            temp = game.C_blue2;
            temp.A = (byte)(224 * alpha * fade);
            game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4],
              pos,
              null, temp,
              (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4],
              1.5f, SpriteEffects.None, 0.0f);

            temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            temp2 = game.C_blue2h;
            // Half-size overload: 400 by 22 gives a stripe 800 wide and 44 tall behind the
            // CHALLENGES heading.
            DrawBoxGradientUpDown(temp2, pos - Vector2.UnitY * 85.0f, 400, 22, 224 * fade);
            temp2 = game.C_blue2;
            DrawStringLargeShadow("CHALLENGES", pos - Vector2.UnitY * 82.0f, 0.85f, StringOffset.CENTER, temp, temp2, 255.0f * fade);

            temp = Color.Lerp(game.C_orange5, game.C_orange6, anim_state2 * 0.5f);
            temp2 = game.C_orange2;
            DrawStringSmallShadow(game.desc_challenge1, pos - Vector2.UnitY * 18.0f, 0.9f, StringOffset.CENTER, temp, temp2, 255.0f * fade);
            DrawStringSmallShadow(game.desc_challenge2, pos + Vector2.UnitY * 18.0f, 0.9f, StringOffset.CENTER, temp, temp2, 255.0f * fade);
        }

        /// <summary>
        /// Same layout as the wave screen, but the list holds BrivoLor.CHALLENGES entries two rows
        /// (88 pixels) apart, each followed by its best score and combo, and the big title is the
        /// highlighted challenge's name.
        /// </summary>
        public void DrawChallengeSelect()
        {
            Color temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2);
            Color temp2 = game.C_blue1;
            DrawStringLargeShadow(game.GetChallengeName(game.menu_selection), position - Vector2.UnitY * 280.0f + Vector2.UnitX * 200.0f, 1.0f, StringOffset.CENTER, temp, temp2, 255.0f);

            Vector2 v = position + Vector2.UnitX * (-420.0f) - Vector2.UnitY * 5.0f;
            Vector2 v2 = Vector2.UnitY * 50.0f;
            Vector2 v3 = Vector2.UnitY * 44.0f;
            temp = Color.Lerp(game.C_blue4, game.C_blue5, anim_state2);
            temp2 = game.C_blue1;
            int i;
            for (i = 0; i < BrivoLor.CHALLENGES; i++)
            {
                DrawSmallMessageHighlightFade(game.GetChallengeName(i), v + v3 * (-4.0f + i * 2.0f), game.menu_selection == i, i > game.stats.high_challenge_unlocked);

                // Reads challenge_scores and challenge_combo at every index below CHALLENGES, so
                // both arrays need at least that many entries.
                string temp_score = game.ConvertToScore(game.challenge_scores[i]) + " - " + game.challenge_combo[i].ToString();
                DrawStringSmallShadow(temp_score, v + v3 * (-3.0f + i * 2.0f) - Vector2.UnitY * 4.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            }

            DrawStringSmallShadow(game.player_name, v - v2 * 5.5f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2);
            DrawStringSmallShadow("CHALLENGE SELECT", v - v2 * 4.5f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            DrawStringSmallShadow("  A - Select   B - Back", v + v2 * 5.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            DrawStringSmallShadow(" RB - Info", v + v2 * 5.75f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);

            //Scoreboard stuff
            v = position + Vector2.UnitX * 200.0f + Vector2.UnitY * 20.0f;
            v2 = Vector2.UnitY * 44.0f;
            Color temp3 = Color.Lerp(game.C_blue4, game.C_blue5, anim_state2 * 0.5f);
            for (i = 0; i < 10; i++)
            {
                if (i % 2 == 1)
                {
                    DrawBoxGradientUpDown(game.C_blue2, v + v2 * (-5.0f + i) - Vector2.UnitX * 455.0f, v + v2 * (-4.0f + i) + Vector2.UnitX * 375.0f, 192);
                }

                DrawStringSmall(game.sb_scores[i] > 0 ? game.sb_rank[i].ToString() : "", v + v2 * (-4.5f + i) - Vector2.UnitX * 410.0f, 0.75f, StringOffset.CENTER, temp, 255.0f);
                DrawStringSmallShadow(game.sb_names[i], v + v2 * (-4.5f + i) - Vector2.UnitX * 365.0f, 0.75f, StringOffset.LEFT, temp, temp2, 255.0f);
                DrawStringSmallShadow(game.ConvertToScore(game.sb_scores[i]), v + v2 * (-4.5f + i) + Vector2.UnitX * 300.0f, 0.75f, StringOffset.RIGHT, temp, temp2, 255.0f);
                DrawStringSmallShadow(game.sb_combos[i].ToString(), v + v2 * (-4.5f + i) + Vector2.UnitX * 370.0f, 0.75f, StringOffset.RIGHT, temp3, temp2, 255.0f);
            }
            DrawStringSmallShadow("Combo", v + v2 * (-5.5f) + Vector2.UnitX * 370.0f, 0.75f, StringOffset.RIGHT, temp3, temp2, 255.0f);

            temp = Color.Lerp(game.C_orange5, game.C_orange6, anim_state2 * 0.5f);
            temp2 = game.C_orange2;
            DrawStringSmallShadow(game.GetScoreboardName(game.sb_state), v - v2 * 5.6f, 1.0f, StringOffset.CENTER, temp, temp2, 255.0f * (1.0f - anim_state3));

            temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            temp2 = game.C_blue1;
            if (game.allow_filter == true)
            {
                DrawStringSmallShadow("X - Filter", v + v2 * 5.6f - Vector2.UnitX * 280.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            }
            else
            {
                DrawStringSmall("X - Filter", v + v2 * 5.6f - Vector2.UnitX * 280.0f, 0.75f, StringOffset.CENTER, temp, 64.0f);
            }
            if (game.sb_state == 0)
            {
                DrawStringSmall("Y - Find Me", v + v2 * 5.6f - Vector2.UnitX * 120.0f, 0.75f, StringOffset.CENTER, temp, 64.0f);
            }
            else
            {
                DrawStringSmallShadow("Y - Find Me", v + v2 * 5.6f - Vector2.UnitX * 120.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            }
            DrawStringSmallShadow("RT/LT - Page Dn/Up", v + v2 * 5.6f + Vector2.UnitX * 120.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);

            DrawChallengeInfo(v - v2 * 4.9f, anim_state3);
        }

        /// <summary>
        /// Describes the highlighted challenge, so game.menu_selection must be a valid index into
        /// challenge_desc1 and challenge_desc2.
        /// </summary>
        public void DrawChallengeInfo(Vector2 pos, float fade)
        {
            Color temp = game.C_blue2;
            temp.A = (byte)(224 * alpha * fade);
            game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4],
              pos,
              null, temp,
              (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4],
              1.5f, SpriteEffects.None, 0.0f);

            temp = Color.Lerp(game.C_orange5, game.C_orange6, anim_state2 * 0.5f);
            Color temp2 = game.C_orange2;
            DrawStringSmallShadow(game.challenge_desc1[game.menu_selection], pos - Vector2.UnitY * 18.0f, 0.9f, StringOffset.CENTER, temp, temp2, 255.0f * fade);
            DrawStringSmallShadow(game.challenge_desc2[game.menu_selection], pos + Vector2.UnitY * 18.0f, 0.9f, StringOffset.CENTER, temp, temp2, 255.0f * fade);
        }

        /// <summary>
        /// The banner grows with anim_state3 (scale 1.57 at the phase switch, about 1.62 by the
        /// time it fades) and flashes toward yellow as anim_state4 jumps to 1 and drains.
        /// </summary>
        public void DrawLevelUp()
        {
            Color temp = game.C_blue4;

            temp = Color.Lerp(temp, game.C_yellow6, anim_state4);
            Color temp2 = game.C_orange3;
            DrawStringLargeShadow(display_string, position + Vector2.UnitY * 5.0f, 1.5f + anim_state3, StringOffset.CENTER, temp, temp2, 255.0f);
        }

        /// <summary>
        /// Draws the main in-game display around position: a ring of up to 48 segments showing
        /// progress, a timer or kill count with the wave or challenge name above, score and player
        /// name below, best combos on the right and sparks on the left. Unlike most routines here,
        /// every position and scale goes through game.PositionTransform and game.ScaleTransform.
        /// </summary>
        public void DrawLevelProgress()
        {
            // The segment count truncates: 0.75 × 48 = 36 segments. Segment i sits at angle 7.5° ×
            // (i + 0.5), SEGMENT_DIST from position, and is rotated to that angle.
            int inc = (int)(UIElement.INCREMENTS * anim_state3);
            Vector2 v = Vector2.Zero;
            float angle;
            Vector2 scale = Vector2.Zero;
            scale.X = 0.48f;
            scale.Y = 0.38f;
            Color temp;
            // While the wave-done glow lasts, all 48 segments are drawn at alpha 192 × anim_state4
            // instead of 128. anim_state3 is overwritten too: 1 while anim_state4 is above 0.95,
            // then anim_state4 itself; Update recomputes anim_state3 on its next call.
            if (anim_state4 > 0)
            {
                inc = UIElement.INCREMENTS;
                anim_state3 = anim_state4 > 0.95f ? 1.0f : anim_state4;
                temp = Color.Lerp(game.C_blue4, game.C_blue3, anim_state2);
                temp.A = (byte)(alpha * 192 * anim_state4);
            }
            else
            {
                temp = Color.Lerp(game.C_blue4, game.C_blue3, anim_state2);
                temp.A = (byte)(alpha * 128);
            }

            for (int i = 0; i < inc; i++)
            {
                angle = UIElement.ANGLE_INC * (i + 0.5f);
                v = game.AngleToVector(angle) * UIElement.SEGMENT_DIST;

                game.sprite_batch.Draw(game.textures[(int)TextureList.GRADIENT_BOX1],
                 game.PositionTransform(position + v),
                 null, temp, angle, game.texture_centers[(int)TextureList.GRADIENT_BOX1],
                 game.ScaleTransform(scale), SpriteEffects.None, 0.0f);
            }

            //Middle Text  
            temp = game.C_blue3;
            Color temp2 = game.C_blue1;
            v = Vector2.UnitY * (-570.0f);

            // Challenge mode shows the wider pill and the remaining time, pulsing orange while
            // c_timer is below 30; otherwise the kill count, tinted orange by the recent-score
            // fade plus the wave-done glow. Each pill pair is a dark base with a lighter overlay
            // drawn at the same place.
            if (game.challenge > -1)
            {
                game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_8],
     game.PositionTransform(position + v),
     null, temp2, (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_8],
     game.ScaleTransform(1.0f), SpriteEffects.None, 0.0f);

                game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_8_B],
                 game.PositionTransform(position + v),
                 null, temp, (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_8_B],
                 game.ScaleTransform(1.0f), SpriteEffects.None, 0.0f);

                string temp_string = game.FloatToStringTime(game.c_timer);

                if (game.c_timer < 30)
                {
                    temp = Color.Lerp(game.C_orange4, game.C_blue3, anim_state2);
                }
                else
                {
                    temp = game.C_blue3;
                }

                v.Y = v.Y + 3;

                DrawStringSmall(temp_string, game.PositionTransform(position + v),
                    game.ScaleTransform(1.65f), StringOffset.CENTER, temp, 255.0f);
            }
            else
            {
                game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4],
     game.PositionTransform(position + v),
     null, temp2, (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4],
     game.ScaleTransform(0.9f), SpriteEffects.None, 0.0f);

                game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4_B],
                 game.PositionTransform(position + v),
                 null, temp, (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4_B],
                 game.ScaleTransform(0.9f), SpriteEffects.None, 0.0f);

                temp = Color.Lerp(game.C_blue3, game.C_orange4, game.score_recent_fade + anim_state4);
                v.Y = v.Y + 3;

                string temp_string = game.enemies_killed.ToString() + "/" + game.d_kill_goal.ToString();

                DrawStringSmall(temp_string, game.PositionTransform(position + v),
                    game.ScaleTransform(1.5f), StringOffset.CENTER, temp, 255.0f);
            }

            string temp_string_2;
            if (game.challenge > -1)
            {
                temp_string_2 = game.GetChallengeName(game.challenge);

                temp = game.C_blue4;
                temp2 = game.C_blue2;
            }
            else
            {
                temp_string_2 = "Wave " + game.temp_wave.ToString();

                temp = game.C_blue4;
                temp2 = game.C_blue2;
            }

            // The name line sits 60 pixels above the timer or count line, which itself was moved 3
            // down from −570.
            v.Y = v.Y - 60;

            DrawStringSmallShadow(temp_string_2, game.PositionTransform(position + v),
                game.ScaleTransform(1.65f), StringOffset.CENTER, temp, temp2, 255.0f);

            temp = game.C_blue3;
            temp2 = game.C_blue1;

            v = Vector2.UnitY * 590.0f;
            game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4],
                game.PositionTransform(position + v),
                null, temp2, (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4],
                game.ScaleTransform(1.5f), SpriteEffects.None, 0.0f);

            game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4_B],
                game.PositionTransform(position + v),
                null, temp, (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4_B],
                game.ScaleTransform(1.5f), SpriteEffects.None, 0.0f);

            temp = game.C_blue3;
            // Practice runs replace the score and player name with a large "Chilled" label.
            if (game.practice == false)
            {
                v.Y = v.Y + 20;
                DrawStringSmall(game.ConvertToScore(game.player_score), game.PositionTransform(position + v),
                    game.ScaleTransform(1.5f), StringOffset.CENTER, temp, 255.0f);


                v.Y = v.Y - 45;
                DrawStringSmall(game.player_name, game.PositionTransform(position + v),
                    game.ScaleTransform(1.0f), StringOffset.CENTER, temp, 255.0f);
            }
            else
            {
                v.Y = v.Y + 2;

                DrawStringLarge("Chilled", game.PositionTransform(position + v),
                    game.ScaleTransform(1.25f), StringOffset.CENTER, temp, 255.0f);
            }

            //Left and right
            temp = game.C_blue3;
            temp2 = game.C_blue2;
            v.X = 650.0f;
            v.Y = 25.0f;

            DrawStringSmallShadow("Best Combos", game.PositionTransform(position + v), 
                game.ScaleTransform(1.0f), StringOffset.CENTER, temp, temp2, 255.0f);
            
            v.Y += 40.0f;
            DrawStringSmallShadow(game.combo_biggest.ToString(), game.PositionTransform(position + v),
                game.ScaleTransform(1.50f), StringOffset.CENTER, temp, temp2, 255.0f);
                
            v.Y += 4.0f;
            Color temp3;
            // Recent big combos from index 1 to 9 (index 0 is skipped). Only entries above 0 take
            // a row, so the list packs without gaps, each row 38 pixels lower and blended further
            // toward C_blue1 (0.16 at index 1 up to 0.64 at index 9).
            for (int i = 1; i < 10; i++)
            {
                if (game.recent_combos_10plus[i] > 0)
                {
                    temp3 = Color.Lerp(game.C_blue3, game.C_blue1, 0.1f + i * 0.06f);
                    v.Y += 38.0f;
                    DrawStringSmall(game.recent_combos_10plus[i].ToString(), game.PositionTransform(position + v),
                        game.ScaleTransform(1.25f), StringOffset.CENTER, temp3, 255.0f);
                }
            }
            

            v.X = -650.0f;
            v.Y = 25.0f;
            DrawStringSmallShadow("Sparks", game.PositionTransform(position + v), 
                game.ScaleTransform(1.0f), StringOffset.CENTER, temp, temp2, 255.0f);
            
            v.Y += 40.0f;
            DrawStringSmallShadow(game.sparks.ToString(), game.PositionTransform(position + v),
                game.ScaleTransform(1.5f), StringOffset.CENTER, temp, temp2, 255.0f);
                
        }

        /// <summary>
        /// Pill backing, a bar that grows to the right, a centred BOOST label and, 490 pixels to
        /// the right, the timer or kill count.
        /// </summary>
        public void DrawBoostMeter()
        {
            Color temp = Color.Lerp(game.C_blue3, game.C_orange4, anim_state4);
            temp.A = (byte)(alpha * 224);
            game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_32],
                position,
                null, temp, (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_32],
                0.5f, SpriteEffects.None, 0.0f);

            temp = Color.Lerp(game.C_orange4, game.C_orange5, anim_state2);
            if (game.boost_up > 0.0f)
            {
                temp = Color.Lerp(temp, game.C_orange6, game.boost_up);
            }
            Color temp2;

            if (anim_state4 > 0)
            {
                temp2 = Color.Lerp( game.C_yellow5 , game.C_yellow6, anim_state2);
                temp = Color.Lerp(temp, temp2, anim_state4);
            }

            temp.A = (byte)(alpha * 255);
            // The bar keeps its left end at −248 while its width scales with anim_state3 (3.865 at
            // full fill): the box is centred at −(1 − f) × 248 and the right cap circle at −248 +
            // 496f. For f = 0.5 the box centre is at −124 and the right cap at 0; for f = 0 both
            // caps coincide at −248.
            Vector2 v = 0.09f * Vector2.UnitY + 3.865f * anim_state3 * Vector2.UnitX;
            game.sprite_batch.Draw(game.textures[(int)TextureList.BOX],
                 position - (1.0f - anim_state3) * 248.0f * Vector2.UnitX,
                null, temp, 0.0f, game.texture_centers[(int)TextureList.BOX],
                v, SpriteEffects.None, 0.0f);

            game.sprite_batch.Draw(game.textures[(int)TextureList.CIRCLE_LO],
               position - Vector2.UnitX * 248.0f,
               null, temp, 0.0f, game.texture_centers[(int)TextureList.CIRCLE_LO],
               0.09f, SpriteEffects.None, 0.0f);

            game.sprite_batch.Draw(game.textures[(int)TextureList.CIRCLE_LO],
               position + Vector2.UnitX * 248.0f - (1.0f - anim_state3) * 496.0f * Vector2.UnitX,
               null, temp, 0.0f, game.texture_centers[(int)TextureList.CIRCLE_LO],
               0.09f, SpriteEffects.None, 0.0f);

            temp2 = Color.Lerp(game.C_orange6, game.C_yellow6, anim_state2);
            temp = game.C_orange4;

            DrawStringSmallOutline("BOOST", position + Vector2.UnitY * 2.0f, 0.8f, StringOffset.CENTER, temp2, temp, 255.0f);

            temp2 = Color.Lerp(game.C_blue4, game.C_blue5, game.pulse_out * 0.5f);
            temp = game.C_blue1;
            string temp_string = "";

            if (game.challenge > -1)
            {
                temp_string = game.FloatToStringTime(game.c_timer);
            }
            else
            {
                temp_string = game.enemies_killed.ToString() + "/" + game.d_kill_goal.ToString();
            }

            DrawStringSmallShadow(temp_string, position + Vector2.UnitY * 2.0f + Vector2.UnitX * 490.0f,
                        0.8f, StringOffset.CENTER, temp2, temp, 255.0f);
        }

        /// <summary>
        /// Draws nothing in practice runs. The running total flashes yellow with anim_state3; the
        /// most recent gain appears 40 pixels above it while score_recent_fade is positive, fully
        /// opaque down to a fade of 0.5 (min(1, fade × 2)) and 10% larger at fade 1.
        /// </summary>
        public void DrawScoreTotal()
        {
            if (game.practice == false)
            {
                Color temp = Color.Lerp(game.C_orange4, game.C_orange5, anim_state2 * 0.5f);
                temp = Color.Lerp(temp, game.C_yellow5, anim_state3);
                Color temp2 = game.C_orange2;
                string temp_string = game.ConvertToScore(game.score_total);
                DrawStringLargeShadow(temp_string, position + Vector2.UnitY * 2.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);

                temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
                temp2 = game.C_blue1;
                if (game.practice == false && game.score_recent_fade > 0)
                {
                    temp_string = game.ConvertToScore(game.score_recent);
                    float temp_alpha = Math.Min(1.0f, game.score_recent_fade * 2);
                    DrawStringSmallShadow(temp_string, position - Vector2.UnitY * 40.0f, 1.0f + game.score_recent_fade * 0.1f, StringOffset.CENTER, temp, temp2, 255.0f * temp_alpha);
                }
            }
        }

        public void DrawComboMeter()
        {
            Color temp2 = game.C_pink3;
            Color temp = game.C_pink4;
            float scalar = 1.0f + 0.08f * (total / 5) + anim_state;
            if (total > 0)
            {
                DrawStringLargeShadow(display_string, game.PositionTransform(position), game.ScaleTransform(scalar), StringOffset.CENTER, temp2, temp,
                    255.0f);

                if (total >= game.SuperComboSize())
                {
                    temp2 = game.C_pink4;
                    DrawStringSmall("SuperCombo!", game.PositionTransform(position - Vector2.UnitY * (UPGRADE_OFFSET * scalar)), game.ScaleTransform(scalar * 0.7f), StringOffset.CENTER, temp2,
                    255.0f);
                }
                else
                {
                    temp2 = game.C_pink3;
                    DrawStringSmall("Combo", game.PositionTransform(position - Vector2.UnitY * (UPGRADE_OFFSET * scalar)), game.ScaleTransform(scalar * 0.7f), StringOffset.CENTER, temp2,
                    255.0f);
                }

                if (tex_index > 1)
                {
                    temp2 = game.C_pink4;
                    DrawStringSmall(tex_index.ToString() + "x Chain!", game.PositionTransform(position + Vector2.UnitY * (50.0f * scalar)), game.ScaleTransform(scalar * 0.8f), StringOffset.CENTER, temp2,
                        255.0f);
                }
            }
            else if (tex_index > 1)
            {
                temp2 = game.C_pink4;
                DrawStringSmall(tex_index.ToString() + "x Chain!", game.PositionTransform(position), game.ScaleTransform(scalar * 0.9f), StringOffset.CENTER, temp2,
                    255.0f);
            }
        }

        /// <summary>
        /// Nova variant: always draws the number with a Nova label, in orange and yellow, using the
        /// same scale rule as DrawComboMeter.
        /// </summary>
        public void DrawComboMeter2()
        {
            Color temp2 = game.C_orange4;
            Color temp =  game.C_yellow4;
            float scalar = 1.0f + 0.08f * (total / 5) + anim_state;
            DrawStringLargeShadow(display_string, game.PositionTransform(position), game.ScaleTransform(scalar), StringOffset.CENTER, temp2, temp,
                    255.0f);

            temp2 = game.C_orange3;
            DrawStringSmall("Nova", game.PositionTransform(position - Vector2.UnitY * (UPGRADE_OFFSET * scalar)), game.ScaleTransform(scalar * 0.7f), StringOffset.CENTER, temp2,
                    255.0f);
        }

        /// <summary>
        /// Pill backing at alpha 224 with pulsing highlighted text; unlike the fade variant it has
        /// no unhighlighted or disabled look.
        /// </summary>
        public void DrawSmallMessageHighlight(string s, Vector2 pos)
        {
            Color temp = game.C_blue2h;
            temp.A = (byte)( alpha * 224 );
            game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4],
              pos,
              null, temp,
              (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4],
              0.6f, SpriteEffects.None, 0.0f);

            temp = Color.Lerp(game.C_yellow6, game.C_white6, anim_state2 * 0.5f);       
            Color temp2 = game.C_orange3;
            DrawStringSmallShadow(s, pos + Vector2.UnitY * 1.0f, 1.0f, StringOffset.CENTER, temp, temp2, 255.0f );
        }

        /// <summary>
        /// Menu entry: faded entries get a 64-alpha backing and unshadowed 64-alpha text;
        /// highlighted ones add the bright PILL_4_B overlay in the pulsing yellow-white colour; the
        /// rest use orange text with a shadow.
        /// </summary>
        public void DrawSmallMessageHighlightFade(string s, Vector2 pos, bool highlight, bool fade)
        {
            Color temp = game.C_blue2h;
            temp.A = (byte)(alpha * (fade == true ? 64 : 224));
            game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4],
              pos,
              null, temp,
              (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4],
              0.6f, SpriteEffects.None, 0.0f);

            Color temp2;
            if (highlight == true)
            {
                temp = Color.Lerp(game.C_yellow6, game.C_white6, anim_state2 * 0.5f);
                temp2 = game.C_orange3;
            }
            else
            {
                temp = Color.Lerp(game.C_orange4, game.C_orange5, anim_state2 * 0.5f);
                temp2 = game.C_orange2;
            }
            temp.A = (byte)(alpha * 255);
            if (highlight == true)
            {
                game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4_B],
                  pos,
                  null, temp,
                  (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4_B],
                  0.6f, SpriteEffects.None, 0.0f);
            }

            if (fade == true)
            {
                DrawStringSmall(s, pos + Vector2.UnitY * 1.0f, 1.0f, StringOffset.CENTER, temp,  64.0f);
            }
            else
            {
                DrawStringSmallShadow(s, pos + Vector2.UnitY * 1.0f, 1.0f, StringOffset.CENTER, temp, temp2, 255.0f);
            }            
        }

        /// <summary>
        /// Larger twin of DrawSmallMessageHighlightFade, with pill scale 0.9 and text scale 1.5.
        /// </summary>
        public void DrawLargeMessageHighlightFade(string s, Vector2 pos, bool highlight, bool fade)
        {
            Color temp = game.C_blue2h;
            temp.A = (byte)(alpha * (fade == true ? 64 : 224));
            game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4],
              pos,
              null, temp,
              (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4],
              0.9f, SpriteEffects.None, 0.0f);


            Color temp2;
            if (highlight == true)
            {
                temp = Color.Lerp(game.C_yellow6, game.C_white6, anim_state2 * 0.5f);
                temp2 = game.C_orange3;
            }
            else
            {
                temp = Color.Lerp(game.C_orange4, game.C_orange5, anim_state2 * 0.5f);
                temp2 = game.C_orange2;
            }
            temp.A = (byte)(alpha * 255);
            if (highlight == true)
            {
                game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4_B],
                  pos,
                  null, temp,
                  (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4_B],
                  0.9f, SpriteEffects.None, 0.0f);

               // After the overlay is drawn in the brighter blend, highlighted text switches to
               // the softer yellow5 and white5 blend so it stays readable on the overlay.
               temp = Color.Lerp(game.C_yellow5, game.C_white5, anim_state2 * 0.5f);
            }

            if (fade == true)
            {
                DrawStringSmall(s, pos + Vector2.UnitY * 2.0f, 1.5f, StringOffset.CENTER, temp, 64.0f);
            }
            else
            {
                DrawStringSmallShadow(s, pos + Vector2.UnitY * 2.0f, 1.5f, StringOffset.CENTER, temp, temp2, 255.0f);
            }          
        }

        public void DrawSmallMessage(string s, Vector2 pos)
        {
            Color temp = Color.Lerp(game.C_orange4, game.C_orange5, anim_state2 * 0.5f);
            Color temp2 = game.C_orange2;
            DrawStringSmallShadow(s, pos + Vector2.UnitY * 1.0f, 1.0f, StringOffset.CENTER, temp, temp2, 255.0f);
        }

        public void DrawDifficultySelect()
        {
            Color temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            Color temp2 = game.C_blue1;
            DrawStringLargeShadow("WAVES", position - Vector2.UnitY * 280.0f, 1.0f, StringOffset.CENTER, temp, temp2, 255.0f);

            temp = Color.Lerp(game.C_orange4, game.C_orange5, anim_state2 * 0.5f);
            temp2 = game.C_orange2;
            DrawStringSmallShadow("Difficulty Selection", position - Vector2.UnitY * 220.0f, 1.5f, StringOffset.CENTER, temp, temp2, 255.0f);

            DrawLargeMessageHighlightFade("Normal", position - Vector2.UnitY * 120.0f, game.menu_selection == 0, false);

            Vector2 v = -Vector2.UnitY * 60;

            temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            temp2 = game.C_blue1;
            DrawStringSmallShadow("Full Gameplay Speed", position + v, 0.8f, StringOffset.CENTER, temp, temp2, 255.0f);
            v.Y += 32;
            DrawStringSmallShadow("Full Scoring System", position + v, 0.8f, StringOffset.CENTER, temp, temp2, 255.0f);
            v.Y += 32;
            DrawStringSmallShadow("50+ Combos for Novas", position + v, 0.8f, StringOffset.CENTER, temp, temp2, 255.0f);

            DrawLargeMessageHighlightFade("Chilled", position + Vector2.UnitY * 120.0f, game.menu_selection == 1, false);

            v = Vector2.UnitY * 180;

            temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            temp2 = game.C_blue1;
            DrawStringSmallShadow("Reduced Gameplay Speed", position + v, 0.8f, StringOffset.CENTER, temp, temp2, 255.0f);
            v.Y += 32;
            DrawStringSmallShadow("No Scoring Pressure", position + v, 0.8f, StringOffset.CENTER, temp, temp2, 255.0f);
            v.Y += 32;
            DrawStringSmallShadow("25+ Combos for Novas", position + v, 0.8f, StringOffset.CENTER, temp, temp2, 255.0f);
        }

        /// <summary>
        /// Backing pill only when menu_state is not 0. The four entries match menu_selection values
        /// 0 to 3, with the lifetime total below them; trial mode adds a feature list at x −560.
        /// The final label uses v alone, so it lands at fixed screen coordinates (1100, 60) rather
        /// than relative to position.
        /// </summary>
        public void DrawMainMenu()
        {
            Color temp = game.C_blue2h;
            if (game.menu_state != 0)
            {
                temp.A = (byte)(alpha * 224);
                game.sprite_batch.Draw(game.textures[(int)TextureList.PILL_4],
                  position,
                  null, temp,
                  (float)Math.PI * 0.5f, game.texture_centers[(int)TextureList.PILL_4],
                  0.95f, SpriteEffects.None, 0.0f);
            }

            temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            Color temp2 = game.C_blue1;

            Vector2 v = Vector2.Zero;
            DrawLargeMessageHighlightFade("WAVES", position + v + Vector2.UnitY * 30.0f, game.menu_selection == 0, false);
            DrawLargeMessageHighlightFade("CHALLENGES", position + v + Vector2.UnitY * 90.0f, game.menu_selection == 1, false);
            DrawSmallMessageHighlightFade("HOW TO PLAY", position + v + Vector2.UnitY * 140.0f, game.menu_selection == 2, false);
            DrawSmallMessageHighlightFade("EXIT", position + v + Vector2.UnitY * 180.0f, game.menu_selection == 3, false);

            DrawStringSmallShadow("Total Points", position + v + Vector2.UnitY * 248.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
            DrawSmallMessage(game.ConvertToScore(game.stats.lifetime_score), position + v + Vector2.UnitY * 280.0f);

            if (game.trial_mode == true)
            {
                Color temp3 = Color.Lerp(game.C_orange4, game.C_orange5, anim_state2 * 0.5f);
                Color temp4 = game.C_orange2;

                v.Y = 200.0f;
                v.X = -560.0f;
                DrawStringSmallShadow("8 Waves", position + v, 0.8f, StringOffset.LEFT, temp3, temp4, 255.0f);
                v.Y += 32;
                DrawStringSmallShadow("5 Challenges", position + v, 0.8f, StringOffset.LEFT, temp3, temp4, 255.0f);
                v.Y += 32;
                DrawStringSmallShadow("Online Scoreboards", position + v, 0.8f, StringOffset.LEFT, temp3, temp4, 255.0f);
                v.Y += 32;
                DrawStringSmallShadow("FULL GAME (Press X)", position + v, 0.8f, StringOffset.LEFT, temp, temp2, 255.0f);
            }

            temp = Color.Lerp(game.C_blue4, game.C_blue5, anim_state2 * 0.5f);
            v.X = 1100.0f;
            v.Y = 60.0f;
            DrawStringSmallShadow("Version 1.11", v, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
        }

        /// <summary>
        /// Chooses between two layouts from game.pause_state and game.pause_menu: the normal
        /// two-option menu when pause_state is below 3, or when not paused and pause_state is 4;
        /// otherwise an END GAME? YES/NO confirmation. Both draw the run statistics 150 pixels
        /// above position.
        /// </summary>
        public void DrawPauseMenu()
        {
            Color temp = game.C_blue2h;
            // Reads the game's pause_menu flag into a local; the element's own paused field is not
            // used here.
            bool paused = game.pause_menu;
            temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            Color temp2 = game.C_blue1;

            if ((game.pause_state < 3) || (paused == false && game.pause_state == 4))
            {
                // Heading: PAUSE when paused; when not paused, a wave run shows the RB/LB wave
                // prompt instead and a challenge run shows no heading.
                if (paused == true)
                {
                    DrawStringLargeShadow("PAUSE", position - Vector2.UnitY * 44.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
                }
                else if (game.challenge < 0)
                {
                    DrawStringSmallShadow("RB/LB - Wave " + game.wave_num.ToString(), position - Vector2.UnitY * 36.0f, 0.8f, StringOffset.CENTER, temp, temp2, 255.0f);
                }

                DrawDeathStats(position - Vector2.UnitY * 150.0f, paused);

                // First option: RESUME when paused; after a finished run, CHALLENGES in trial mode
                // and CREDITS otherwise; RESTART for an unfinished run. A finished full-game run
                // at wave_num 4 offers WAVE 5 instead.
                string temp_string = paused ? "RESUME" : game.finished ? game.trial_mode ? "CHALLENGES" : "CREDITS" : "RESTART";
                if (game.trial_mode == false && game.wave_num == 4 && game.finished == true)
                {
                    temp_string = "WAVE 5";
                }
                DrawSmallMessageHighlightFade(temp_string, position + Vector2.UnitY * 0.0f, game.menu_selection == 0, false);
                // Second option reads WAVES for wave runs and after any finished trial run,
                // otherwise CHALLENGES.
                DrawSmallMessageHighlightFade(game.trial_mode == true && game.finished == true ? "WAVES" : (game.challenge < 0 ? "WAVES" : "CHALLENGES"), position + Vector2.UnitY * 40.0f, game.menu_selection == 1, false);
            }
            else
            {
                if (paused == true)
                {
                    DrawStringLargeShadow("END GAME?", position - Vector2.UnitY * 44.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);
                }
                DrawDeathStats(position - Vector2.UnitY * 150.0f, paused);
                DrawSmallMessageHighlightFade("YES", position + Vector2.UnitY * 0.0f, game.menu_selection == 0, false);
                DrawSmallMessageHighlightFade("NO", position + Vector2.UnitY * 40.0f, game.menu_selection == 1, false);
            }
        }

        /// <summary>
        /// Left column: wave or challenge name, progress (Complete, kills over goal, or time
        /// remaining), then four label and value rows 40 pixels apart. Outside practice that column
        /// shifts 300 left to make room for the Recent Scores column at x 300.
        /// </summary>
        public void DrawDeathStats(Vector2 pos, bool paused)
        {
            Color temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            Color temp2 = game.C_blue1;
            Color temp3 = Color.Lerp(game.C_orange5, game.C_orange6, anim_state2 * 0.5f);
            Color temp4 = game.C_orange3;

            Vector2 v = Vector2.UnitX * (game.practice ? 0.0f : (-300.0f));
            Vector2 v2 = Vector2.UnitY * (-240.0f);
            string temp_string;
            float jump = 40.0f;

            temp_string = game.challenge < 0 ? "Wave " + game.temp_wave.ToString() : game.GetChallengeName(game.challenge);
            DrawStringSmallShadow(temp_string, pos + v + v2, 1.25f, StringOffset.CENTER, temp3, temp4, 255.0f);
            v2.Y += jump;

            if (game.finished == true)
            {
                temp_string = "Complete";
            }
            else if (game.challenge < 0)
            {
                temp_string = game.enemies_killed.ToString() + "/" + game.d_kill_goal.ToString();
            }
            else
            {
                temp_string = game.FloatToStringTime(game.c_timer) + " Remaining";
            }
            DrawStringSmallShadow(temp_string, pos + v + v2, 0.8f, StringOffset.CENTER, temp3, temp4, 255.0f);
            v2.Y += jump + 4.0f;

            // Labels are left-aligned 200 left of the column centre and values right-aligned 200
            // right of it: with the −300 shift, at −500 and −100.
            v.X = v.X - 200.0f;
            Vector2 v3 = Vector2.UnitX * (v.X + 400.0f);

            DrawStringSmallShadow("Sparks", pos + v + v2, 0.8f, StringOffset.LEFT, temp, temp2, 255.0f);
            DrawStringSmallShadow(game.sparks.ToString(), pos + v3 + v2, 1.0f, StringOffset.RIGHT, temp, temp2, 255.0f);
            v2.Y += jump;
            DrawStringSmallShadow("10+ Combos", pos + v + v2, 0.8f, StringOffset.LEFT, temp, temp2, 255.0f);
            DrawStringSmallShadow(game.combos_10plus.ToString(), pos + v3 + v2, 1.0f, StringOffset.RIGHT, temp, temp2, 255.0f);
            v2.Y += jump;
            DrawStringSmallShadow("50+ Combos", pos + v + v2, 0.8f, StringOffset.LEFT, temp, temp2, 255.0f);
            DrawStringSmallShadow(game.combos_50plus.ToString(), pos + v3 + v2, 1.0f, StringOffset.RIGHT, temp, temp2, 255.0f);
            v2.Y += jump;
            DrawStringSmallShadow("Best Combo", pos + v + v2, 0.8f, StringOffset.LEFT, temp, temp2, 255.0f);
            DrawStringSmallShadow(game.combo_biggest.ToString(), pos + v3 + v2, 1.0f, StringOffset.RIGHT, temp, temp2, 255.0f);

            if (game.practice == false)
            {
                v.X = 300.0f;
                v2.Y = -240.0f;

                DrawStringSmallShadow("Recent Scores", pos + v + v2, 1.25f, StringOffset.CENTER, temp3, temp4, 255.0f);
                v2.Y += 4.0f;
                // Recent scores are stored five per mode: wave runs (challenge −1) use entries 0
                // to 4, challenge 0 uses 5 to 9, and challenge c starts at 5(c + 1). A slot at 0
                // or below leaves a blank row, since the row step happens first; outside a pause
                // the newest score pulses.
                int start = 5 * (game.challenge + 1);
                for (int i = 0; i < 5; i++)
                {
                    v2.Y += jump;

                    if (game.recent_scores[start + i] > 0)
                    {
                        if (paused == false && i == 0)
                        {
                            temp3 = Color.Lerp(game.C_yellow5, game.C_white6, 1.0f - anim_state2);
                            DrawStringSmallShadow(game.ConvertToScore(game.recent_scores[start + i]), pos + v + v2, 1.0f, StringOffset.CENTER, temp3, temp4, 255.0f);
                        }
                        else
                        {
                            DrawStringSmallShadow(game.ConvertToScore(game.recent_scores[start + i]), pos + v + v2, 1.0f, StringOffset.CENTER, temp, temp2, 255.0f);
                        }
                    }
                }
            }

            if (game.trial_mode == true)
            {
                temp3 = Color.Lerp(game.C_orange4, game.C_orange5, anim_state2 * 0.5f);
                temp4 = game.C_orange2;

                // The trial notice sits 20 and 52 pixels below pos, centred under both columns.
                v.Y = 20;
                v.X = 0;
                DrawStringSmallShadow("Unlock the Full Game (Press X) to access", pos + v, 0.8f, StringOffset.CENTER, temp3, temp4, 255.0f);
                v.Y += 32;
                DrawStringSmallShadow("All 8 Waves, 5 Challenges, and Online Scoreboards", pos + v, 0.8f, StringOffset.CENTER, temp3, temp4, 255.0f);
            }
        }

        /// <summary>
        /// Three centred layers: a gradient circle at alpha 224, a gradient ring at 128, then a
        /// solid circle whose colour pulses between blue4 and blue5.
        /// </summary>
        public void DrawBrivolors()
        {
            Color temp = game.C_blue4;
            temp.A = (byte)(alpha * 224);
            game.sprite_batch.Draw(game.textures[(int)TextureList.GRADIENT_CIRCLE],
              position,
              null, temp, 0.0f, game.texture_centers[(int)TextureList.GRADIENT_CIRCLE],
              0.75f, SpriteEffects.None, 0.0f);

            
            temp.A = (byte)(alpha * 128);
            game.sprite_batch.Draw(game.textures[(int)TextureList.GRADIENT_RING],
             position,
             null, temp, 0.0f, game.texture_centers[(int)TextureList.GRADIENT_RING],
             0.785f, SpriteEffects.None, 0.0f);

            temp = Color.Lerp(game.C_blue4, game.C_blue5, 0.6f + 0.4f * anim_state2);
            temp.A = (byte)(alpha * 255);
            game.sprite_batch.Draw(game.textures[(int)TextureList.CIRCLE_LO],
              position,
              null, temp, 0.0f, game.texture_centers[(int)TextureList.CIRCLE_LO],
              0.8f, SpriteEffects.None, 0.0f);              
        }

        /// <summary>
        /// Four stacked textures at full scale, each tinted separately; the first and last pulse
        /// with anim_state2, the last at alpha 160.
        /// </summary>
        public void DrawFireball()
        {
            Color temp = Color.Lerp(game.C_yellow5, game.C_orange5, anim_state2 * 0.5f);
            temp.A = (byte)(alpha * 255);
            game.sprite_batch.Draw(game.textures[(int)TextureList.FIREBALL],
              position,
              null, temp, 0.0f, game.texture_centers[(int)TextureList.FIREBALL],
              1.00f, SpriteEffects.None, 0.0f);

            temp = game.C_orange3;
            temp.A = (byte)(alpha * 255);
            game.sprite_batch.Draw(game.textures[(int)TextureList.FIREBALL2],
              position,
              null, temp, 0.0f, game.texture_centers[(int)TextureList.FIREBALL2],
              1.00f, SpriteEffects.None, 0.0f);

            temp = game.C_red3;
            temp.A = (byte)(alpha * 255);
            game.sprite_batch.Draw(game.textures[(int)TextureList.FIREBALL3],
              position,
              null, temp, 0.0f, game.texture_centers[(int)TextureList.FIREBALL3],
              1.00f, SpriteEffects.None, 0.0f);

            temp = Color.Lerp(game.C_orange4, game.C_yellow5, 0.1f + anim_state2 * 0.5f);
            temp.A = (byte)(alpha * 160);

            game.sprite_batch.Draw(game.textures[(int)TextureList.FIREBALL4],
              position,
              null, temp, 0.0f, game.texture_centers[(int)TextureList.FIREBALL4],
              1.00f, SpriteEffects.None, 0.0f);             
        }

        /// <summary>
        /// anim_state3 blends the text toward yellow; Update decays it by 0.05 per call, so setting
        /// it to 1 gives a 20-call flash.
        /// </summary>
        public void DrawJustText()
        {
            Color temp2 = game.C_orange2;
            Color temp = Color.Lerp(game.C_orange5, game.C_orange6, anim_state2 * 0.5f);
            temp = Color.Lerp(temp, game.C_yellow6, anim_state3);

            DrawStringLargeShadow(display_string, position + Vector2.UnitY * 3.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);   
        }

        /// <summary>
        /// Smaller blue counterpart of DrawJustText, with a shadow and no flash.
        /// </summary>
        public void DrawJustTextMinor()
        {
            Color temp = Color.Lerp(game.C_blue4, game.C_blue5, anim_state2 * 0.5f);
            Color temp2 = game.C_blue1;

            DrawStringSmallShadow(display_string, position + Vector2.UnitY * 1.0f, 0.75f, StringOffset.CENTER, temp, temp2, 255.0f);           
        }

        /// <summary>
        /// Credit line in the small font at 1.5 scale; Update scrolls it and handles its delay and
        /// expiry.
        /// </summary>
        public void DrawCredit()
        {
            Color temp = Color.Lerp(game.C_blue5, game.C_blue6, anim_state2 * 0.5f);
            Color temp2 = game.C_blue1;

            DrawStringSmallShadow(display_string, position + Vector2.UnitY * 2.0f,  1.5f, StringOffset.CENTER, temp, temp2, 255.0f);
        }

        /// <summary>
        /// Credit heading drawn as an unhighlighted large menu entry.
        /// </summary>
        public void DrawCreditTitle()
        {
            DrawLargeMessageHighlightFade(display_string, position, false, false);
        }
                
        /// <summary>
        /// Button icon 70 pixels left of pos at scale 0.35, with left-aligned text starting 55 left
        /// and 3 down. The icon uses c exactly as passed, while the text's alpha is replaced by
        /// alpha × 255.
        /// </summary>
        public void DrawGoldMessage(Vector2 pos, string s, int button_texture, Color c)
        {
            game.sprite_batch.Draw(game.textures[button_texture],
                pos - Vector2.UnitX * 70.0f,
                null, c,
                0.0f, game.texture_centers[button_texture],
                0.35f, SpriteEffects.None, 0.0f);

            DrawStringSmall(s, pos - Vector2.UnitX * 55.0f + Vector2.UnitY * 3.0f, 1.0f, StringOffset.LEFT, c, 255.0f);
        }

        public void DrawStringSmallOutline(string s, Vector2 pos, float scale, StringOffset so, Color c1, Color c2, float alpha_mod)
        {
            Vector2 v = Vector2.Zero;
            // The origin depends on alignment: for a string measuring 100 × 20, CENTER uses (50,
            // 10), RIGHT (100, 10) so the text ends at pos, LEFT (0, 10). Origins are in unscaled
            // font units, so alignment holds at any scale; every string helper draws the font at
            // half the scale passed.
            switch (so)
            {
                case StringOffset.CENTER:
                    {
                        v = game.small_font.MeasureString(s);
                        v *= 0.5f;
                    }
                    break;
                case StringOffset.RIGHT:
                    {
                        v = game.small_font.MeasureString(s);
                        v.Y *= 0.5f;
                    }
                    break;
                case StringOffset.LEFT:
                    {
                        v = game.small_font.MeasureString(s);
                        v.X = 0;
                        v.Y *= 0.5f;
                    }
                    break;
            }

            // Outline alpha uses alpha cubed, so it drops faster during fades: at alpha 0.5 and
            // alpha_mod 255 the main text gets 127 and the outline 31.
            c1.A = (byte)(alpha * alpha_mod);
            c2.A = (byte)(alpha * alpha * alpha * alpha_mod);

            //Draw outline
            
            game.sprite_batch.DrawString(game.small_font, s,
                pos + Vector2.UnitX * 1 + Vector2.UnitY * 1, c2, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);
             
            game.sprite_batch.DrawString(game.small_font, s,
                pos + -Vector2.UnitX * 1 + Vector2.UnitY * 1, c2, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);

            game.sprite_batch.DrawString(game.small_font, s,
                pos + Vector2.UnitX * 1 + -Vector2.UnitY * 1, c2, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);

            game.sprite_batch.DrawString(game.small_font, s,
                pos + -Vector2.UnitX * 1 + -Vector2.UnitY * 1, c2, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);
            
            // Main text is drawn last so it sits over the four outline copies offset one pixel
            // diagonally.
            game.sprite_batch.DrawString(game.small_font, s,
                pos, c1, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Same as DrawStringSmallOutline with the large font and a 2-pixel vertical outline
        /// offset.
        /// </summary>
        public void DrawStringLargeOutline(string s, Vector2 pos, float scale, StringOffset so, Color c1, Color c2, float alpha_mod)
        {
            Vector2 v = Vector2.Zero;
            switch (so)
            {
                case StringOffset.CENTER:
                    {
                        v = game.large_font.MeasureString(s);
                        v *= 0.5f;
                    }
                    break;
                case StringOffset.RIGHT:
                    {
                        v = game.large_font.MeasureString(s);
                        v.Y *= 0.5f;
                    }
                    break;
                case StringOffset.LEFT:
                    {
                        v = game.large_font.MeasureString(s);
                        v.X = 0;
                        v.Y *= 0.5f;
                    }
                    break;
            }

            c1.A = (byte)(alpha * alpha_mod);
            c2.A = (byte)(alpha * alpha * alpha * alpha_mod);

            //Draw outline

            game.sprite_batch.DrawString(game.large_font, s,
                pos + Vector2.UnitX * 1 + Vector2.UnitY * 2, c2, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);

            game.sprite_batch.DrawString(game.large_font, s,
                pos + -Vector2.UnitX * 1 + Vector2.UnitY * 2, c2, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);

            game.sprite_batch.DrawString(game.large_font, s,
                pos + Vector2.UnitX * 1 + -Vector2.UnitY * 2, c2, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);

            game.sprite_batch.DrawString(game.large_font, s,
                pos + -Vector2.UnitX * 1 + -Vector2.UnitY * 2, c2, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);

            game.sprite_batch.DrawString(game.large_font, s,
                pos, c1, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// A shadow copy 2 pixels down and right is drawn first at the same alpha as the text, then
        /// the text over it.
        /// </summary>
        public void DrawStringLargeShadow(string s, Vector2 pos, float scale, StringOffset so, Color c1, Color c2, float alpha_mod)
        {
            Vector2 v = Vector2.Zero;
            switch (so)
            {
                case StringOffset.CENTER:
                    {
                        v = game.large_font.MeasureString(s);
                        v *= 0.5f;
                    }
                    break;
                case StringOffset.RIGHT:
                    {
                        v = game.large_font.MeasureString(s);
                        v.Y *= 0.5f;
                    }
                    break;
                case StringOffset.LEFT:
                    {
                        v = game.large_font.MeasureString(s);
                        v.X = 0;
                        v.Y *= 0.5f;
                    }
                    break;
            }

            c1.A = (byte)(alpha * alpha_mod);
            c2.A = (byte)(alpha * alpha_mod);
            game.sprite_batch.DrawString(game.large_font, s,
                pos + Vector2.One * 2, c2, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);

            game.sprite_batch.DrawString(game.large_font, s,
                pos, c1, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Single large-font draw with no shadow or outline; alpha is alpha × alpha_mod.
        /// </summary>
        public void DrawStringLarge(string s, Vector2 pos, float scale, StringOffset so, Color c1, float alpha_mod)
        {
            Vector2 v = Vector2.Zero;
            switch (so)
            {
                case StringOffset.CENTER:
                    {
                        v = game.large_font.MeasureString(s);
                        v *= 0.5f;
                    }
                    break;
                case StringOffset.RIGHT:
                    {
                        v = game.large_font.MeasureString(s);
                        v.Y *= 0.5f;
                    }
                    break;
                case StringOffset.LEFT:
                    {
                        v = game.large_font.MeasureString(s);
                        v.X = 0;
                        v.Y *= 0.5f;
                    }
                    break;
            }

            c1.A = (byte)(alpha * alpha_mod);

            game.sprite_batch.DrawString(game.large_font, s,
                pos, c1, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Small-font twin of DrawStringLargeShadow.
        /// </summary>
        public void DrawStringSmallShadow(string s, Vector2 pos, float scale, StringOffset so, Color c1, Color c2, float alpha_mod)
        {
            Vector2 v = Vector2.Zero;
            switch (so)
            {
                case StringOffset.CENTER:
                    {
                        v = game.small_font.MeasureString(s);
                        v *= 0.5f;
                    }
                    break;
                case StringOffset.RIGHT:
                    {
                        v = game.small_font.MeasureString(s);
                        v.Y *= 0.5f;
                    }
                    break;
                case StringOffset.LEFT:
                    {
                        v = game.small_font.MeasureString(s);
                        v.X = 0;
                        v.Y *= 0.5f;
                    }
                    break;
            }

            c1.A = (byte)(alpha * alpha_mod);
            c2.A = (byte)(alpha * alpha_mod);
            game.sprite_batch.DrawString(game.small_font, s,
                pos + Vector2.One * 2, c2, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);

            game.sprite_batch.DrawString(game.small_font, s,
                pos, c1, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Single small-font draw; callers pass alpha_mod 64 to show disabled prompts.
        /// </summary>
        public void DrawStringSmall(string s, Vector2 pos, float scale, StringOffset so, Color c1, float alpha_mod)
        {
            Vector2 v = Vector2.Zero;
            switch (so)
            {
                case StringOffset.CENTER :
                    {
                        v = game.small_font.MeasureString(s);
                        v *= 0.5f;
                    }
                    break;
                case StringOffset.RIGHT:
                    {
                        v = game.small_font.MeasureString(s);
                        v.Y *= 0.5f;
                    }
                    break;
                case StringOffset.LEFT :
                    {
                        v = game.small_font.MeasureString(s);
                        v.X = 0;
                        v.Y *= 0.5f;
                    }
                    break;
            }

            c1.A = (byte)(alpha * alpha_mod);

            game.sprite_batch.DrawString(game.small_font, s,
                pos, c1, 0.0f,
                v, scale * 0.5f, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Corner form: the centre is the midpoint and the scale is half the span / 64. From (0, 0)
        /// to (256, 128) that gives centre (128, 64) and scale (2, 1).
        /// </summary>
        public void DrawBox(Color c, Vector2 v1, Vector2 v2, float alpha_mod)
        {
            Vector2 v = (v2 - v1) / 2;
            Vector2 v3 = v1 + v;
            c.A = (byte)(alpha * alpha_mod);

            game.sprite_batch.Draw(game.textures[(int)TextureList.BOX],
              v3, null, c, 0,
              game.texture_centers[(int)TextureList.BOX], v * 0.015625f,
              SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Size form: sx and sy act as half the span, so sx 128 and sy 64 draw the same box as the
        /// corner example, centred on v1.
        /// </summary>
        public void DrawBox(Color c, Vector2 v1, float sx, float sy, float alpha_mod)
        {
            Vector2 v = Vector2.UnitX * sx + Vector2.UnitY * sy;
            c.A = (byte)(alpha * alpha_mod);

            game.sprite_batch.Draw(game.textures[(int)TextureList.BOX],
              v1, null, c, 0,
              game.texture_centers[(int)TextureList.BOX], v * 0.015625f,
              SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Corner form of the gradient box, using the same centre and scale rule as DrawBox.
        /// </summary>
        public void DrawBoxGradientUpDown(Color c, Vector2 v1, Vector2 v2, float alpha_mod)
        {
            Vector2 v = (v2 - v1) / 2;
            Vector2 v3 = v1 + v;
            c.A = (byte)(alpha * alpha_mod);

            game.sprite_batch.Draw(game.textures[(int)TextureList.GRADIENT_BOX1],
              v3, null, c, 0,
              game.texture_centers[(int)TextureList.GRADIENT_BOX1], v * 0.015625f,
              SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Size form of the gradient box; sx and sy are half-extents, as in DrawBox.
        /// </summary>
        public void DrawBoxGradientUpDown(Color c, Vector2 v1, float sx, float sy, float alpha_mod)
        {
            Vector2 v = Vector2.UnitX * sx + Vector2.UnitY * sy;
            c.A = (byte)(alpha * alpha_mod);

            game.sprite_batch.Draw(game.textures[(int)TextureList.GRADIENT_BOX1],
              v1, null, c, 0,
              game.texture_centers[(int)TextureList.GRADIENT_BOX1], v * 0.015625f,
              SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Swaps the half-extents and rotates 90°, so the up-down gradient texture runs across
        /// while still covering the same rectangle.
        /// </summary>
        public void DrawBoxGradientLeftRight(Color c, Vector2 v1, Vector2 v2, float alpha_mod)
        {
            Vector2 v = (v2 - v1) / 2;
            Vector2 v3 = v1 + v;
            float temp = v.X;
            v.X = v.Y;
            v.Y = temp;
            c.A = (byte)(alpha * alpha_mod);

            game.sprite_batch.Draw(game.textures[(int)TextureList.GRADIENT_BOX1],
              v3, null, c, (float)(Math.PI) * 0.5f,
              game.texture_centers[(int)TextureList.GRADIENT_BOX1], v * 0.015625f,
              SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Size form of DrawBoxGradientLeftRight, with the same swap and quarter-turn.
        /// </summary>
        public void DrawBoxGradientLeftRight(Color c, Vector2 v1, float sx, float sy, float alpha_mod)
        {
            Vector2 v = Vector2.UnitX * sx + Vector2.UnitY * sy;
            float temp = v.X;
            v.X = v.Y;
            v.Y = temp;
            c.A = (byte)(alpha * alpha_mod);

            game.sprite_batch.Draw(game.textures[(int)TextureList.GRADIENT_BOX1],
              v1, null, c, (float)(Math.PI) * 0.5f,
              game.texture_centers[(int)TextureList.GRADIENT_BOX1], v * 0.015625f,
              SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// Same as DrawBoxGradientUp but flipped vertically, reversing the gradient direction.
        /// </summary>
        public void DrawBoxGradientDown(Color c, Vector2 v1, Vector2 v2, float alpha_mod)
        {
            Vector2 v = (v2 - v1) / 2;
            Vector2 v3 = v1 + v;
            c.A = (byte)(alpha * alpha_mod);

            game.sprite_batch.Draw(game.textures[(int)TextureList.GRADIENT_BOX2],
              v3, null, c, 0,
              game.texture_centers[(int)TextureList.GRADIENT_BOX2], v * 0.015625f,
              SpriteEffects.FlipVertically, 0.0f);
        }

        /// <summary>
        /// One-sided gradient texture drawn upright over the rectangle between the two corners.
        /// </summary>
        public void DrawBoxGradientUp(Color c, Vector2 v1, Vector2 v2, float alpha_mod)
        {
            Vector2 v = (v2 - v1) / 2;
            Vector2 v3 = v1 + v;
            c.A = (byte)(alpha * alpha_mod);

            game.sprite_batch.Draw(game.textures[(int)TextureList.GRADIENT_BOX2],
              v3, null, c, 0,
              game.texture_centers[(int)TextureList.GRADIENT_BOX2], v * 0.015625f,
              SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// The one-sided gradient rotated a quarter turn, with half-extents swapped so it still
        /// fills the rectangle.
        /// </summary>
        public void DrawBoxGradientLeft(Color c, Vector2 v1, Vector2 v2, float alpha_mod)
        {
            Vector2 v = (v2 - v1) / 2;
            Vector2 v3 = v1 + v;
            float temp = v.X;
            v.X = v.Y;
            v.Y = temp;
            c.A = (byte)(alpha * alpha_mod);

            game.sprite_batch.Draw(game.textures[(int)TextureList.GRADIENT_BOX2],
              v3, null, c, (float)(Math.PI) * 0.5f,
              game.texture_centers[(int)TextureList.GRADIENT_BOX2], v * 0.015625f,
              SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// As DrawBoxGradientLeft, but also flipped vertically, so the gradient runs the opposite
        /// way.
        /// </summary>
        public void DrawBoxGradientRight(Color c, Vector2 v1, Vector2 v2, float alpha_mod)
        {
            Vector2 v = (v2 - v1) / 2;
            Vector2 v3 = v1 + v;
            float temp = v.X;
            v.X = v.Y;
            v.Y = temp;
            c.A = (byte)(alpha * alpha_mod);

            game.sprite_batch.Draw(game.textures[(int)TextureList.GRADIENT_BOX2],
              v3, null, c, (float)(Math.PI) * 0.5f,
              game.texture_centers[(int)TextureList.GRADIENT_BOX2], v * 0.015625f,
              SpriteEffects.FlipVertically, 0.0f);
        }

        /// <summary>
        /// Segments in the progress ring; ANGLE_INC is 2π / 48, 7.5° each. ANGLE_INC is computed
        /// once from INCREMENTS when the type initialises, so assigning a new INCREMENTS later
        /// leaves ANGLE_INC at its old value.
        /// </summary>
        public static int INCREMENTS = 48;
        public static float ANGLE_INC = (2.0f * (float)(Math.PI)) / UIElement.INCREMENTS;
        /// <summary>
        /// Distance from position to each ring segment in DrawLevelProgress, before
        /// PositionTransform.
        /// </summary>
        public static float SEGMENT_DIST = 477.5f;

        /// <summary>
        /// Angular step for DrawArcScale: π/60, or 3°.
        /// </summary>
        public static float segment_angle = (float)(Math.PI / 60.0);

        /// <summary>
        /// Approximates an arc with CIRCLE_HI sprites one segment_angle apart, each placed at the
        /// middle of its step on the circle and rotated a quarter turn past that angle. The count
        /// rounds the span: 0 to π/2 gives 30 sprites, and an end before the start gives a negative
        /// count that draws nothing. Unlike the other helpers it does not apply the element's alpha
        /// to c.
        /// </summary>
        public void DrawArcScale(Vector2 pos, float radius, float start_angle, float end_angle, Color c, float thickness)
        {
            int increments = (int)(Math.Round((end_angle - start_angle) / segment_angle));
            Vector2 v = Vector2.Zero;
            // X scale is thickness / 64 passed through game.ScaleTransform; Y scale is radius /
            // 500, untransformed.
            Vector2 scale = Vector2.UnitX * game.ScaleTransform(thickness / 64.0f) + Vector2.UnitY * (radius / 500.0f);
            for (int i = 0; i < increments; i++)
            {
                float angle = i * segment_angle + start_angle + segment_angle * 0.5f;
                v = pos + game.AngleToVector(angle) * radius;
                angle = angle + (float)(Math.PI) * 0.5f;

                game.sprite_batch.Draw(game.textures[(int)TextureList.CIRCLE_HI],
                   v, null, c, angle,
                   game.texture_centers[(int)TextureList.CIRCLE_HI],
                   scale,
                   SpriteEffects.None, 0.0f);
            }
        }
    }
}
