/*
 * Tests the behavior tree runtime in two ways: a tree built from XML node definitions and a skill
 * behavior, and a tree built in code around a strict priority selector. Action nodes name this
 * class's static methods through the Handler prefix. Those methods record calls in the static
 * counters _hits and _gate, which each test resets before it runs.
 */
using System.IO;
using System.Text;
using Xunit;
using Zenlebex.Sqs.Common.AI;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;

namespace Zenlebex.Tests
{
    [Collection("Tables")]
    public class BehaviorTests
    {
        /// <summary>
        /// The assembly-qualified type name ends with a colon, so appending a method name gives the
        /// string an Action node is given to find its method.
        /// </summary>
        const string Handler = "Zenlebex.Tests.BehaviorTests, Zenlebex.Tests:";
        /// <summary>
        /// The counters are shared by the handlers and the tests, so each test zeroes the one it
        /// reads.
        /// </summary>
        static int _hits, _gate;

        public static BehaviorResult Hit(BehaviorTreeStatus status, Action action)
        {
            // N is the node's XML attribute, declared as int in the node definitions, hence the
            // cast.
            _hits += (int)status.Parameters.GetValue("N");
            return BehaviorResult.Success;
        }

        public static BehaviorResult Gate(BehaviorTreeStatus status, Action action)
        {
            // Post-increment: the first call sees 0 and fails, and every later call succeeds.
            return _gate++ > 0 ? BehaviorResult.Success : BehaviorResult.Failed;
        }

        public static BehaviorResult Work(BehaviorTreeStatus status, Action action)
        {
            // Work never finishes, which keeps its node running until something preempts it.
            return BehaviorResult.Running;
        }

        static Stream Xml(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void TreeBuiltFromXmlRunsItsActions()
        {
            // The definitions list each node type and the types of its attributes; Hit's N is
            // declared int here.
            BehaviorNodeDefData.Load(Xml("<D><Loop Count=\"int\"/><LoopSelector/><Hit N=\"int\"/></D>"));
            // Loop Count 2 around Hit N 5 runs Hit twice, adding 5 each time, so _hits reaches 10.
            SkillBehaviorData.Load(Xml("<S><Tree Name=\"T\"><LoopSelector Name=\"InitialState\"><Loop Count=\"2\"><Hit Method=\""
                + Handler + "Hit\" N=\"5\"/></Loop></LoopSelector></Tree></S>"));
            _hits = 0;
            CommonBehavior tree = SkillBehaviorData.CreateSkillBehavior(new Character(), 0, "T");
            // A single forced update is enough for both loop passes and a successful result.
            tree.ForceUpdate();
            Assert.Equal(BehaviorResult.Success, tree.GetResult());
            Assert.Equal(10, _hits);
        }

        class StrictTree : CommonBehavior
        {
            public Action Worker = new Action("Work", Handler + "Work");

            public StrictTree() : base(new Character())
            {
            }

            protected override Behavior[] CreateTree()
            {
                PrioritySelector root = new PrioritySelector("InitialState") { Priority = PriorityType.Strict };
                root.Add(new Action("Gate", Handler + "Gate"));
                root.Add(Worker);
                return new Behavior[] { root };
            }
        }

        [Fact]
        public void StrictSelectorFallsThroughThenPreemptsRunningChild()
        {
            _gate = 0;
            StrictTree tree = new StrictTree();
            // First update: Gate sees 0 and fails, so the selector falls through to Worker, which
            // returns Running and gets a non-zero RunningID.
            tree.ForceUpdate();
            Assert.Equal(BehaviorResult.Running, tree.GetResult());
            Assert.NotEqual(0, tree.Worker.RunningID);
            // Second update: Gate now succeeds, and the strict selector takes it over the running
            // Worker, whose RunningID goes back to 0.
            tree.ForceUpdate();
            Assert.Equal(BehaviorResult.Success, tree.GetResult());
            Assert.Equal(0, tree.Worker.RunningID);
        }
    }
}
