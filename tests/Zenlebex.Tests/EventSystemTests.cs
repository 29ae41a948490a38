/*
 * Tests EventSystem loading event groups from an index and running their events. FlagUtility
 * stands in for a player's saved flags: the system writes a finished event's flag into it and
 * reads flags back when deciding whether to add an event. The first test uses the game's own event
 * files. The second supplies a one-event index and group in memory through TestFileLoader.Add.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenlebex.Sqs.Common;

namespace Zenlebex.Tests
{
    [Collection("Tables")]
    public class EventSystemTests
    {
        /// <summary>
        /// Keeps one player's event flags in memory.
        /// </summary>
        class FlagUtility : EventSystemUtility
        {
            public readonly HashSet<int> Flags = new HashSet<int>();

            /// <summary>
            /// The player id is ignored; one instance holds a single player's flags.
            /// </summary>
            public override bool[] GetPlayerEventFlag(uint id, int[] indexs)
            {
                return indexs.Select(i => Flags.Contains(i)).ToArray();
            }

            public override void SetPlayerEventFlag(int index, bool value)
            {
                if (value) Flags.Add(index); else Flags.Remove(index);
            }
        }

        [Fact]
        public void GameGroupsLoadAndEndGameActionFinishesAfterItsWait()
        {
            EventSystem.Init(new TestFileLoader(), "TextAssets/Events/Events", new FlagUtility());
            Assert.True(EventSystem.AddEventGroup(1, "Global"));
            Assert.True(EventSystem.AddEventGroup(1, "Lobby"));

            int done = 0;
            // Counts each completion of EndGameAction.
            EventCenter.RegisterEventCompleteEvent("EndGameAction", n => done++);
            Assert.True(EventSystem.AddEvent(1, "EndGameAction"));
            // After 0 and 1.5 seconds it has not finished; after one more second, 2.5 in all, it
            // has. Its wait therefore ends between 1.5 and 2.5 seconds.
            EventSystem.Update(0);
            EventSystem.Update(1.5f);
            Assert.Equal(0, done);
            EventSystem.Update(1);
            Assert.Equal(1, done);
            EventSystem.RemoveEvent(1, "EndGameAction");
        }

        [Fact]
        public void ClickRunsTheActionsSetsTheFlagAndAFlaggedEventIsNotAddedAgain()
        {
            var utility = new FlagUtility();
            // The index maps group Tutorial to file Test/Tutorial. Its PressStart event sets flag
            // 7 and runs a log action once Start is clicked.
            var loader = new TestFileLoader()
                .Add("Test/Index", "<Events><Event File=\"Test/Tutorial\" Type=\"Level\" Name=\"Tutorial\"/></Events>")
                .Add("Test/Tutorial", "<Events><LevelEvent Name=\"PressStart\" FlagID=\"7\" CompleteWhenSatisfied=\"false\" EnableOnStart=\"true\">"
                    + "<Conditions><ButtonClickCondition ButtonName=\"Start\"/></Conditions>"
                    + "<Actions><LogAction Log=\"pressed\"/></Actions></LevelEvent></Events>");
            EventSystem.Init(loader, "Test/Index", utility);
            int done = 0;
            EventCenter.RegisterEventCompleteEvent("PressStart", n => done++);

            Assert.True(EventSystem.AddEventGroup(2, "Tutorial"));
            // A click on another button leaves the condition unmet.
            EventCenter.InvokeButtonClickEvent("Other");
            EventSystem.Update(0);
            Assert.Equal(0, done);
            EventCenter.InvokeButtonClickEvent("Start");
            EventSystem.Update(0);
            Assert.Equal(1, done);
            Assert.Contains(7, utility.Flags);

            EventSystem.RemoveEventGroup(2, "Tutorial");
            // Adding the group again still succeeds, but flag 7 is now set, so PressStart is not
            // added and the next Start click does not complete it again.
            Assert.True(EventSystem.AddEventGroup(2, "Tutorial"));
            EventCenter.InvokeButtonClickEvent("Start");
            EventSystem.Update(0);
            Assert.Equal(1, done);
        }
    }
}
