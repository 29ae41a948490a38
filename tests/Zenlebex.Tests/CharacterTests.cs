using System.IO;
using System.Text;
using UnityEngine;
using Xunit;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

namespace Zenlebex.Tests
{
    [Collection("Tables")]
    public class CharacterTests
    {
        static Character NewCharacter(string buffRows)
        {
            BuffsAttributeData.Load(new MemoryStream(Encoding.UTF8.GetBytes("<Buffs>" + buffRows + "</Buffs>")));
            EngineLoop.Reset();
            // The base stats are set first, then HP, so the character starts at a full 1000 HP
            // with 100 ATK.
            var c = new Character { BaseMaxHP = 1000, BaseATK = 100 };
            c.HP = 1000;
            return c;
        }

        /// <summary>One engine frame that brings the clock to the given time.</summary>
        static void AdvanceTo(float time)
        {
            // The frame spans the whole gap. Stepping from time 1 to 3 is a single 2-second frame,
            // which the poison test relies on.
            EngineLoop.FrameTime = time - Time.time;
            EngineLoop.Step();
            // The frame length goes back to 1/30 second so that any later step uses ordinary
            // frames.
            EngineLoop.FrameTime = 1f / 30f;
        }

        static void StepTo(Character c, float time)
        {
            AdvanceTo(time);
            c.OnUpdate(Time.deltaTime);
        }

        [Fact]
        public void BuffRaisesAtkUntilItExpires()
        {
            // Buff 1 lasts 2 seconds and adds 50 ATK: 150 at time 1, then back to 100 once it ends
            // at 2.
            var c = NewCharacter("<B><UID>1</UID><Duration>2</Duration><ATKAdd>50</ATKAdd></B>");
            Assert.True(c.Buff(1));
            StepTo(c, 1);
            Assert.Equal(150, c.ATK);
            StepTo(c, 2);
            Assert.Equal(100, c.ATK);
            Assert.False(c.HasBuffState(1));
        }

        [Fact]
        public void PoisonHurtsOncePerSecondEvenOverALongFrame()
        {
            // Poison deals -100 each second for 3 seconds. At time 1 HP is 900, and one 2-second
            // frame to time 3 still deals two ticks, giving 700.
            var c = NewCharacter("<B><UID>3</UID><Duration>3</Duration><Dot>1</Dot><HPAdd>-100</HPAdd></B>");
            c.Buff(3);
            StepTo(c, 1);
            Assert.Equal(900, c.HP);
            StepTo(c, 3);
            Assert.Equal(700, c.HP);
        }

        [Fact]
        public void StunLocksUntilItEndsAndImmunityBlocksIt()
        {
            // Buff 4 has Type 4 and dazes for 2 seconds. Buff 6's Immunity value 4 matches that
            // Type, and its 5-second life outlasts the rest of the test.
            var c = NewCharacter("<B><UID>4</UID><Type>4</Type><Duration>2</Duration><Daze>1</Daze></B>"
                + "<B><UID>6</UID><Duration>5</Duration><Immunity>4</Immunity></B>");
            c.Buff(4);
            Assert.True(c.IsDaze && c.IsMoveLock && !c.IsActionable());
            StepTo(c, 2);
            Assert.False(c.IsDaze || c.IsMoveLock);
            c.Buff(6);
            Assert.False(c.Buff(4));
        }

        [Fact]
        public void DeathStateRevivesWhenAskedAtItsEnd()
        {
            var c = NewCharacter("");
            c.HP = 0;
            // With revival asked for, the character is back at 1000 HP one second later; with
            // false, it stays at 0.
            c.ActorStateManager.SetDeathState(1, true);
            StepTo(c, 1);
            Assert.Equal(1000, c.HP);
            c.HP = 0;
            c.ActorStateManager.SetDeathState(1, false);
            StepTo(c, 2);
            Assert.Equal(0, c.HP);
        }

        [Fact]
        public void InterruptCutsActionMotionsButNotDeath()
        {
            var c = NewCharacter("");
            TimerState state;
            // StopBehavior clears a dash motion, but a death motion set the same way survives it.
            c.ActorStateManager.SetMotionState(MotionIDType.Dash, 5);
            c.StopBehavior();
            Assert.False(c.ActorStateManager.GetTimerState(TimerState.STATE_TYPE.Motion, out state));
            c.ActorStateManager.SetMotionState(MotionIDType.Death, 5);
            c.StopBehavior();
            Assert.True(c.ActorStateManager.GetTimerState(TimerState.STATE_TYPE.Motion, out state));
        }

        [Fact]
        public void CooldownCountsDownToExactlyZero()
        {
            EngineLoop.Reset();
            // A 4-second cooldown. At time 1, 3 seconds remain and the ratio is 3/4, or 0.75. At
            // time 5, one second past the end, it stops at exactly 0.
            var cd = new CDTimeState(7, 4);
            AdvanceTo(1);
            Assert.Equal(3f, cd.CD);
            Assert.Equal(0.75f, cd.CDRatio);
            AdvanceTo(5);
            Assert.Equal(0f, cd.CD);
        }
    }
}
