/*
 * Tracks gamepad input in two ways. ControllerState slots count how many frames each button,
 * trigger and menu direction has been held. InputHandler query methods poll the hardware directly
 * and use shared counters so that a press is reported only on its first frame. Four slots map game
 * players to physical pads through ControllerIndex: FindPlayerOne, FindNewPlayer and PushedStart
 * assign that mapping, and UnusedIndex keeps a pad from being bound twice. Update has to run each
 * frame before the Solo queries, which test slot 0 for a count of exactly 1.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Fireball
{
    // to read input on a per-controller basis, store 
    public struct ControllerState
    {
        // value of a button is the number of frames it has been held down
        public int ButtonA;
        public int ButtonB;
        public int ButtonX;
        public int ButtonY;
        public int ButtonLB;
        public int ButtonLT;
        public int ButtonRB;
        public int ButtonRT;
        public int ButtonStart;
        public int ButtonBack;
        public int ButtonRClick;
        public int ButtonLClick;
        public int DPadLeft;
        public int DPadRight;
        public int DPadUp;
        public int DPadDown;

        /// <summary>
        /// Menu directions combine the D-pad with both sticks and count frames held like buttons,
        /// so a value of 1 marks the frame the direction was first entered.
        /// </summary>
        public int MenuUp;
        public int MenuDown;
        public int MenuRight;
        public int MenuLeft;


        /// <summary>
        /// Trigger readings at or below this fraction count as released; above it, LTrigger and
        /// RTrigger are rescaled to run from 0 to 1.
        /// </summary>
        public float TriggerDeadzone;
        public float LTrigger;
        public float RTrigger;

        /// <summary>
        /// A stick vector is zeroed unless one of its axes exceeds this value, and menu directions
        /// need 1.5 times it.
        /// </summary>
        public float StickDeadzone;
        public Vector2 LeftStick;
        public Vector2 RightStick;

        /// <summary>
        /// Physical pad this slot reads, cast to PlayerIndex; the join methods can make it differ
        /// from the slot number.
        /// </summary>
        public int ControllerIndex;
        /// <summary>
        /// Set false when the pad is missing or is not a standard gamepad. In that case Update
        /// returns before any counter is touched, so the counters keep their last values.
        /// </summary>
        public bool Connected;

        GamePadState GPState;
        GamePadCapabilities GPCapabilities;

        /// <summary>
        /// Zeroes every counter and analog value and records the dead zones; Connected starts true
        /// until the first Update polls the pad. Because ControllerState is a struct, this must be
        /// called on the array element itself, as InputHandler does, or the changes land on a copy.
        /// </summary>
        public void Initialize(int CIndex, float TDeadzone, float SDeadzone)
        {
            ControllerIndex = CIndex;

            ButtonA = 0;
            ButtonB = 0;
            ButtonX = 0;
            ButtonY = 0;
            ButtonLB = 0;
            ButtonLT = 0;
            ButtonRB = 0;
            ButtonRT = 0;
            ButtonStart = 0;
            ButtonBack = 0;
            ButtonLClick = 0;
            ButtonRClick = 0;
            DPadLeft = 0;
            DPadRight = 0;
            DPadUp = 0;
            DPadDown = 0;

            MenuUp = 0;
            MenuDown = 0;
            MenuLeft = 0;
            MenuRight = 0;

            TriggerDeadzone = TDeadzone;
            RTrigger = 0.0f;
            LTrigger = 0.0f;

            StickDeadzone = SDeadzone;
            LeftStick.X = 0.0f;
            LeftStick.Y = 0.0f;
            RightStick.X = 0.0f;
            RightStick.Y = 0.0f;

            Connected = true;
        }

        public void Update()
        {
            // IndependentAxes makes the library apply its dead zone to each axis separately,
            // before the StickDeadzone test further down.
            GPState = GamePad.GetState((PlayerIndex)ControllerIndex, GamePadDeadZone.IndependentAxes);
            GPCapabilities = GamePad.GetCapabilities((PlayerIndex)(ControllerIndex));

            if (GPState.IsConnected == false)
            {
                    Connected = false;
                    return;
            }

            if (GPCapabilities.GamePadType != GamePadType.GamePad)
            {
                Connected = false;
                return;
            }
            
            
            // Each button count grows by one per Update while the button is held and drops to 0 on
            // release: 1 means pressed this frame, and 2 or more means still held.
            if(GPState.IsButtonDown(Buttons.A))
                ButtonA += 1;
            else
                ButtonA = 0;

            if(GPState.IsButtonDown(Buttons.B))
                ButtonB += 1;
            else
                ButtonB = 0;

            if(GPState.IsButtonDown(Buttons.X))
                ButtonX += 1;
            else
                ButtonX = 0;

            if(GPState.IsButtonDown(Buttons.Y))
                ButtonY += 1;
            else
                ButtonY = 0;

            if(GPState.IsButtonDown(Buttons.LeftShoulder))
                ButtonLB += 1;
            else
                ButtonLB = 0;

            if(GPState.IsButtonDown(Buttons.RightShoulder))
                ButtonRB += 1;
            else
                ButtonRB = 0;

            if(GPState.IsButtonDown(Buttons.Start))
                ButtonStart += 1;
            else
                ButtonStart = 0;

            if(GPState.IsButtonDown(Buttons.Back))
                ButtonBack += 1;
            else
                ButtonBack = 0;

            if (GPState.IsButtonDown(Buttons.LeftStick))
                ButtonLClick += 1;
            else
                ButtonLClick = 0;
            
            if(GPState.IsButtonDown(Buttons.RightStick))
                ButtonRClick += 1;
            else
                ButtonRClick = 0;

            if (GPState.IsButtonDown(Buttons.DPadLeft))
                DPadLeft += 1;
            else
                DPadLeft = 0;

            if (GPState.IsButtonDown(Buttons.DPadRight))
                DPadRight += 1;
            else
                DPadRight = 0;

            if (GPState.IsButtonDown(Buttons.DPadUp))
                DPadUp += 1;
            else
                DPadUp = 0;

            if (GPState.IsButtonDown(Buttons.DPadDown))
                DPadDown += 1;
            else
                DPadDown = 0;

            float lt = GPState.Triggers.Left;
            float rt = GPState.Triggers.Right;

            // Past the dead zone the trigger is rescaled so the dead zone maps to 0 and a full
            // press to 1: with the 0.15 dead zone, a raw 0.575 gives (0.575 - 0.15) / 0.85 = 0.5.
            // The trigger also counts frames like a button, in ButtonLT and ButtonRT.
            if (lt > TriggerDeadzone)
            {
                ButtonLT++;
                LTrigger = (lt - TriggerDeadzone) / (1.0f - TriggerDeadzone);
            }
            else
            {
                ButtonLT = 0;
                LTrigger = 0.0f;
            }
            if (rt > TriggerDeadzone)
            {
                ButtonRT++;
                RTrigger = (rt - TriggerDeadzone) / (1.0f - TriggerDeadzone);
            }
            else
            {
                ButtonRT = 0;
                RTrigger = 0.0f;
            }

            Vector2 ls = GPState.ThumbSticks.Left;
            Vector2 rs = GPState.ThumbSticks.Right;

            // If either axis clears the dead zone, the raw vector is kept unscaled, so a small
            // value on the other axis survives; otherwise both axes are zeroed.
            if (Math.Abs(ls.X) > StickDeadzone || Math.Abs(ls.Y) > StickDeadzone)
                LeftStick = ls;
            else
            {
                LeftStick.X = 0.0f;
                LeftStick.Y = 0.0f;
            }
            if (Math.Abs(rs.X) > StickDeadzone || Math.Abs(rs.Y) > StickDeadzone)
                RightStick = rs;
            else
            {
                RightStick.X = 0.0f;
                RightStick.Y = 0.0f;
            }



            // A menu direction fires from the D-pad, or from a stick pushed past 1.5 times the
            // dead zone along its dominant axis. With STICK_DEADZONE at 0.25 the threshold is
            // 0.375, so a left stick at (0.2, 0.5) counts as up, while (0.5, 0.45) counts as right
            // because X dominates.
            if(DPadUp > 0 || (LeftStick.Y > StickDeadzone * 1.5f && Math.Abs(LeftStick.Y) > Math.Abs(LeftStick.X) 
                || RightStick.Y > StickDeadzone * 1.5f && Math.Abs(RightStick.Y) > Math.Abs(RightStick.X)) )
            {
                MenuUp++;
            }
            else
            {
                MenuUp = 0;
            }

            if(DPadDown > 0 || (LeftStick.Y < StickDeadzone * -1.5f && Math.Abs(LeftStick.Y) > Math.Abs(LeftStick.X) 
                || RightStick.Y < StickDeadzone * -1.5f && Math.Abs(RightStick.Y) > Math.Abs(RightStick.X)) )
            {
                MenuDown++;
            }
            else
            {
                MenuDown = 0;
            }

            if (DPadRight > 0 || (LeftStick.X > StickDeadzone * 1.5f && Math.Abs(LeftStick.X) > Math.Abs(LeftStick.Y) 
                || RightStick.X > StickDeadzone * 1.5f && Math.Abs(RightStick.X) > Math.Abs(RightStick.Y)) )
            {
                MenuRight++;
            }
            else
            {
                MenuRight = 0;
            }

            if (DPadLeft > 0 || (LeftStick.X < StickDeadzone * -1.5f && Math.Abs(LeftStick.X) > Math.Abs(LeftStick.Y) 
                || RightStick.X < StickDeadzone * -1.5f && Math.Abs(RightStick.X) > Math.Abs(RightStick.Y)) )
            {
                MenuLeft++;
            }
            else
            {
                MenuLeft = 0;
            }

            // Reached only after the pad passes both checks, which restores Connected after an
            // earlier disconnect.
            Connected = true;
        }
    }

    /// <summary>
    /// Owns the four controller slots and the counters behind the direct-polling queries.
    /// </summary>
    public class InputHandler
    {
        /// <summary>
        /// Passed to every slot at construction; STICK_DEADZONE also sets the 0.375 threshold for
        /// menu directions.
        /// </summary>
        public const float TRIGGER_DEADZONE = 0.15f;
        public const float STICK_DEADZONE = 0.25f;

        BrivoLor game;

        public ControllerState[] Controllers;
        /// <summary>
        /// Each counter counts the consecutive calls that found its button held, and a call that
        /// finds it released resets it to 0, so a query returns true only when its counter becomes
        /// 1. The counters are shared between queries: up_count serves PushedUp, PushedUp(int) and
        /// AnyPlayerPushedUp, and start_count serves PushedStart and AnyPlayerPushedStart. Calling
        /// two queries on the same counter in one frame while the button is held therefore advances
        /// it twice.
        /// </summary>
        public int up_count;
        public int down_count;
        public int start_count;
        public int back_count;
        public int x_count;

        public InputHandler(BrivoLor g)
        {
            game = g;

            // Slot i starts out mapped to pad i.
            Controllers = new ControllerState[4];
            for (int i = 0; i < 4; i++)
                Controllers[i].Initialize(i, TRIGGER_DEADZONE, STICK_DEADZONE);
        }

        /// <summary>
        /// Scans pads 0 to 3 in order and reports the first standard gamepad holding A or Start;
        /// with set true, that pad becomes slot 0. Holding is enough, so this returns true on every
        /// frame the button stays down.
        /// </summary>
        public bool FindPlayerOne(bool set)
        {
            GamePadState tstate;
            for (int i = 0; i < 4; i++)
            {
                tstate = GamePad.GetState((PlayerIndex)i);
                if (tstate.IsButtonDown(Buttons.A) || tstate.IsButtonDown(Buttons.Start))
                {
                    if (GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad)
                    {
                        if(set == true)
                            Controllers[0].ControllerIndex = i;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Works like FindPlayerOne but skips pads already owned by slots 0 to next-1, and binds
        /// the pad it finds to slot next.
        /// </summary>
        public bool FindNewPlayer(int next, bool set)
        {
            GamePadState tstate;
            for (int i = 0; i < 4; i ++)
            {
                if (UnusedIndex(i, next) == true)
                {
                    tstate = GamePad.GetState((PlayerIndex)i);
                    if (tstate.IsButtonDown(Buttons.A) || tstate.IsButtonDown(Buttons.Start))
                    {
                        if (GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad)
                        {
                            if (set == true)
                            {
                                Controllers[next].ControllerIndex = i;
                                // Starting the counts at 2 keeps the joining press from reading as
                                // a fresh press (count 1), since Update keeps adding to the counts
                                // while the button stays down.
                                Controllers[next].ButtonA = 2;
                                Controllers[next].ButtonStart = 2;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when no slot below next uses the given physical pad. Example: with next 2,
        /// slot 0 on pad 3 and slot 1 on pad 0, index 0 returns false and index 1 returns true.
        /// With next 0, every index counts as unused.
        /// </summary>
        public bool UnusedIndex(int index, int next)
        {
            for(int i = 0; i < next; i ++)
            {
                if (Controllers[i].ControllerIndex == index)
                    return false;
            }

            return true;
        }

        public void Update() // update all controllers on a frame basis
        {
            // All four slots poll every frame, whether joined or not; a slot with no usable pad
            // only marks itself disconnected.
            for(int i = 0; i < 4; i ++)
            {
                Controllers[i].Update();
            }
        }
        public void SetControllerVibration(int i, float left, float right)
        {
            // The slot is translated to its physical pad, so vibration follows the player after a
            // reassignment.
            PlayerIndex player = (PlayerIndex)Controllers[i].ControllerIndex;
            GamePad.SetVibration(player, left, right);
        }

        /// <summary>
        /// Reads slot 0's counters, so it reports a press only on the first frame Update saw it; A
        /// counts as Start here.
        /// </summary>
        public bool SoloPushedStart()
        {
            if (Controllers[0].ButtonStart == 1 || Controllers[0].ButtonA == 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// B counts as Back here.
        /// </summary>
        public bool SoloPushedBack()
        {
            if (Controllers[0].ButtonBack == 1 || Controllers[0].ButtonB == 1)
                return true;
            else
                return false;
        }

        public bool SoloPushedX()
        {
            if (Controllers[0].ButtonX == 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Uses the menu counter, so the D-pad and both sticks all count.
        /// </summary>
        public bool SoloPushedUp()
        {
            if (Controllers[0].MenuUp == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool SoloPushedDown()
        {
            if (Controllers[0].MenuDown == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Polls the hardware instead of the slots and checks every standard gamepad. The loop
        /// stops at the first pad holding up, so the counter grows once per call while any pad
        /// holds it and resets only when none does.
        /// </summary>
        public bool PushedUp()
        {
            GamePadState GPState;

            for (int i = 0; i < 4; i ++)
            {
                if (GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad)
                {
                    GPState = GamePad.GetState((PlayerIndex)i);
                    // LeftThumbstickUp is the library's digital reading of the stick;
                    // StickDeadzone plays no part in these polling queries.
                    if (GPState.IsButtonDown(Buttons.DPadUp) || GPState.IsButtonDown(Buttons.LeftThumbstickUp))
                    {
                        up_count++;

                        if (up_count == 1)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            up_count = 0;
            return false;

        }

        /// <summary>
        /// Applies the same edge detection to a single player's pad: the argument is a slot,
        /// translated to its physical pad.
        /// </summary>
        public bool PushedUp(int index)
        {
            GamePadState GPState;
            GPState = GamePad.GetState( (PlayerIndex)(Controllers[index].ControllerIndex));
            if (GPState.IsButtonDown(Buttons.DPadUp) || GPState.IsButtonDown(Buttons.LeftThumbstickUp))
            {
                up_count++;

                if (up_count == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            up_count = 0;
            return false;

        }

        /// <summary>
        /// Mirrors PushedUp for down, with down_count shared with PushedDown(int) and
        /// AnyPlayerPushedDown.
        /// </summary>
        public bool PushedDown()
        {
            GamePadState GPState;

            for (int i = 0; i < 4; i ++)
            {
                if (GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad)
                {
                    GPState = GamePad.GetState((PlayerIndex)i);
                    if (GPState.IsButtonDown(Buttons.DPadDown) || GPState.IsButtonDown(Buttons.LeftThumbstickDown))
                    {
                        down_count++;

                        if (down_count == 1)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            down_count = 0;
            return false;
        }

        public bool PushedDown(int index)
        {
            GamePadState GPState;
            GPState = GamePad.GetState( (PlayerIndex)(Controllers[index].ControllerIndex));
            if (GPState.IsButtonDown(Buttons.DPadDown) || GPState.IsButtonDown(Buttons.LeftThumbstickDown))
            {
                down_count++;

                if (down_count == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            down_count = 0;
            return false;

        }

        /// <summary>
        /// Besides reporting the first frame of a Start or A press on any standard gamepad, this
        /// binds the pressing pad to slot 0.
        /// </summary>
        public bool PushedStart()
        {
            GamePadState GPState;

            for(int i = 0; i < 4; i ++)
            {
                if (GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad)
                {
                    GPState = GamePad.GetState((PlayerIndex)i);
                    if (GPState.IsButtonDown(Buttons.Start) || GPState.IsButtonDown(Buttons.A))
                    {
                        start_count++;

                        if (start_count == 1)
                        {
                            // The binding happens only on the frame the counter becomes 1, so
                            // continuing to hold the button does not reassign slot 0.
                            Controllers[0].ControllerIndex = i;
                            return true;
                        }
                        else
                        {
                            return false;
                        }


                    }
                }
            }

            start_count = 0;
            return false;

        }

        /// <summary>
        /// B counts as Back; back_count is shared with AnyPlayerPushedBack.
        /// </summary>
        public bool PushedBack()
        {
            GamePadState GPState;

            for (int i = 0; i < 4; i ++)
            {
                if (GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad)
                {
                    GPState = GamePad.GetState((PlayerIndex)i);
                    if (GPState.IsButtonDown(Buttons.Back) || GPState.IsButtonDown(Buttons.B))
                    {
                        back_count++;

                        if (back_count == 1)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            back_count = 0;
            return false;
        }

        /// <summary>
        /// Counts only pads already bound to slots 0 to players-1, which UnusedIndex identifies by
        /// returning false; unbound pads are ignored. With players 0 no pad qualifies, so the
        /// result is always false.
        /// </summary>
        public bool AnyPlayerPushedX(int players)
        {
            GamePadState GPState;
            for (int i = 0; i < 4; i ++)
            {
                if (GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad)
                {
                    GPState = GamePad.GetState((PlayerIndex)i);
                    if (UnusedIndex(i, players) == false)
                    {
                        if (GPState.IsButtonDown(Buttons.X))
                        {
                            x_count++;
                            if (x_count == 1)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            // Reached only when no bound pad holds X, and resetting the counter rearms the edge
            // detection.
            x_count = 0;
            return false;
        }

        /// <summary>
        /// Applies the same bound-pad filter to Start or A, and shares start_count with
        /// PushedStart.
        /// </summary>
        public bool AnyPlayerPushedStart(int players)
        {
            GamePadState GPState;

            for(int i = 0; i < 4; i ++)
            {
                if (GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad)
                {
                    GPState = GamePad.GetState((PlayerIndex)i);
                    if (UnusedIndex(i, players) == false)
                    {
                        if (GPState.IsButtonDown(Buttons.Start) || GPState.IsButtonDown(Buttons.A))
                        {
                            start_count++;
                            if (start_count == 1)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            start_count = 0;
            return false;
        }

        /// <summary>
        /// Applies the bound-pad filter to Back or B, using back_count.
        /// </summary>
        public bool AnyPlayerPushedBack(int players)
        {
            GamePadState GPState;

            for (int i = 0; i < 4; i ++)
            {
                if (GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad)
                {
                    GPState = GamePad.GetState((PlayerIndex)i);
                    if (UnusedIndex(i, players) == false)
                    {
                        if (GPState.IsButtonDown(Buttons.Back) || GPState.IsButtonDown(Buttons.B))
                        {
                            back_count++;

                            if (back_count == 1)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }


            back_count = 0;
            return false;
        }

        /// <summary>
        /// Applies the bound-pad filter to up on the D-pad or left stick, using up_count.
        /// </summary>
        public bool AnyPlayerPushedUp(int players)
        {
            GamePadState GPState;

            for (int i = 0; i < 4; i++)
            {
                if (GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad)
                {
                    GPState = GamePad.GetState((PlayerIndex)i);
                    if (UnusedIndex(i, players) == false)
                    {
                        if (GPState.IsButtonDown(Buttons.DPadUp) || GPState.IsButtonDown(Buttons.LeftThumbstickUp))
                        {
                            up_count++;

                            if (up_count == 1)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            up_count = 0;
            return false;
        }

        /// <summary>
        /// Applies the bound-pad filter to down, using down_count.
        /// </summary>
        public bool AnyPlayerPushedDown(int players)
        {
            GamePadState GPState;

            for (int i = 0; i < 4; i ++)
            {
                if (GamePad.GetCapabilities((PlayerIndex)i).GamePadType == GamePadType.GamePad)
                {
                    GPState = GamePad.GetState((PlayerIndex)i);
                    if (UnusedIndex(i, players) == false)
                    {
                        if (GPState.IsButtonDown(Buttons.DPadDown) || GPState.IsButtonDown(Buttons.LeftThumbstickDown))
                        {
                            down_count++;

                            if (down_count == 1)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }


            down_count = 0;
            return false;
        }
    }
}
