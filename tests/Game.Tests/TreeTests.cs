using System.Collections.Generic;
using Common.Tree;
using Xunit;

namespace Game.Tests
{
    public class TreeTests
    {
        // A leaf that logs its name and answers the given status.
        private static Composite<List<string>> Node( string name, RunStatus status )
        {
            return new Leaf( name, status, 0 );
        }

        private static TreeAction<List<string>> Act( string name )
        {
            return new TreeAction<List<string>>( log => log.Add( name ) );
        }

        private sealed class Leaf : Composite<List<string>>
        {
            private readonly string name;
            private readonly RunStatus status;
            private int pending;

            // Answers Running for the first `pending` ticks, then the status.
            public Leaf( string name, RunStatus status, int pending )
            {
                this.name = name;
                this.status = status;
                this.pending = pending;
            }

            public override RunStatus Tick( List<string> log )
            {
                log.Add( this.name );
                return 0 < this.pending-- ? RunStatus.Running : this.status;
            }
        }

        [Fact]
        public void DecoratorsGuardTheirChild()
        {
            var log = new List<string>();
            var open = true;

            var decorator = new Decorator<List<string>>( l => open, Act( "child" ) );
            Assert.Equal( RunStatus.Success, decorator.Tick( log ) );
            open = false;
            Assert.Equal( RunStatus.Failure, decorator.Tick( log ) );
            Assert.Equal( new[] { "child" }, log );

            // A failed condition lets the sequence continue.
            log.Clear();
            var sequence = new Sequence<List<string>>(
                new DecoratorContinue<List<string>>( l => open, Act( "skipped" ) ),
                new DecoratorContinue<List<string>>( l => !open, l => l.Add( "ran" ) ),
                Act( "next" ) );
            Assert.Equal( RunStatus.Success, sequence.Tick( log ) );
            Assert.Equal( new[] { "ran", "next" }, log );

            // A continuing decorator lets the sequence go on after a failed child; a condition without a child answers itself.
            Assert.Equal( RunStatus.Success, new DecoratorContinue<List<string>>( l => true, Node( "f", RunStatus.Failure ) ).Tick( log ) );
            Assert.Equal( RunStatus.Success, new Condition<List<string>>( l => true ).Tick( log ) );
            Assert.Equal( RunStatus.Failure, new Condition<List<string>>( l => false, Act( "never" ) ).Tick( log ) );
            // A holding condition takes the tick, so a selector tries no later branch after its failed child.
            Assert.Equal( RunStatus.Success, new Condition<List<string>>( l => true, Node( "f", RunStatus.Failure ) ).Tick( log ) );

            // A choice runs one of two branches.
            log.Clear();
            var choice = new Choice<List<string>>( l => open, Act( "yes" ), Act( "no" ) );
            choice.Tick( log );
            open = true;
            choice.Tick( log );
            Assert.Equal( new[] { "no", "yes" }, log );
            Assert.Equal( RunStatus.Failure, new Choice<List<string>>( l => false, Act( "yes" ) ).Tick( log ) );

            // A switch runs the case that matches the selected value.
            log.Clear();
            var value = 2;
            var @switch = new Switch<List<string>, int>( l => value,
                new SwitchArgument<List<string>, int>( 1, Act( "one" ) ),
                new SwitchArgument<List<string>, int>( 2, Act( "two" ) ) );
            Assert.Equal( RunStatus.Success, @switch.Tick( log ) );
            value = 3;
            Assert.Equal( RunStatus.Failure, @switch.Tick( log ) );
            Assert.Equal( new[] { "two" }, log );
        }

        [Fact]
        public void RunningChildIsResumedOnTheNextTick()
        {
            var log = new List<string>();
            var open = true;
            var sequence = new Sequence<List<string>>(
                Act( "a" ),
                new Decorator<List<string>>( l => open, new Leaf( "b", RunStatus.Success, 2 ) ),
                Act( "c" ) );

            Assert.Equal( RunStatus.Running, sequence.Tick( log ) );
            // The running decorator is resumed without checking its condition again.
            open = false;
            Assert.Equal( RunStatus.Running, sequence.Tick( log ) );
            Assert.Equal( RunStatus.Success, sequence.Tick( log ) );
            Assert.Equal( new[] { "a", "b", "b", "b", "c" }, log );

            // Once done, the next tick starts from the first child.
            log.Clear();
            Assert.Equal( RunStatus.Failure, sequence.Tick( log ) );
            Assert.Equal( new[] { "a" }, log );

            // A selector resumes its running child instead of starting over.
            log.Clear();
            var selector = new PrioritySelector<List<string>>( Node( "a", RunStatus.Failure ), new Leaf( "b", RunStatus.Failure, 1 ), Act( "c" ) );
            Assert.Equal( RunStatus.Running, selector.Tick( log ) );
            Assert.Equal( RunStatus.Success, selector.Tick( log ) );
            Assert.Equal( new[] { "a", "b", "b", "c" }, log );

            // The multiplex sequence runs its child once per item, resuming a running item.
            log.Clear();
            var items = new List<string> { "x", "y" };
            var multiplex = new DynamicMultiplexSequence<List<string>, string>(
                startup: new Leaf( "item", RunStatus.Success, 1 ),
                activator: ( item, l ) => { l.Add( item ); return l; },
                construct: l => items );
            Assert.Equal( RunStatus.Running, multiplex.Tick( log ) );
            Assert.Equal( RunStatus.Success, multiplex.Tick( log ) );
            Assert.Equal( new[] { "x", "item", "x", "item", "y", "item" }, log );
        }
    }
}
