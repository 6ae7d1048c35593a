/*
 * Checks the shared command and event plumbing: a CompositeCommand is driven through registering,
 * running and replacing its commands, and the page-switch event reached through AppSolution is
 * published to handlers added and removed around it.
 */
using System.Collections.Generic;
using SelleVan.Common;
using Xunit;

namespace SelleVan.Tests
{
    public class CommandAndEventTests
    {
        [Fact]
        public void CompositeCommandRunsWhatIsRegistered()
        {
            var runs = new List<string>();
            bool canRun = true;
            var command = new CompositeCommand();
            // With nothing registered, the composite reports that it cannot run.
            Assert.False(command.CanExecute(null));

            command.RegisterCommand(1, new DelegateCommand<object>(p => runs.Add("first " + p)));
            command.RegisterCommand(2, new DelegateCommand<object>(p => runs.Add("second " + p), p => canRun));
            // Both registered commands run, in the order they were registered, and each gets the
            // same parameter.
            command.Execute("x");
            Assert.Equal(new[] { "first x", "second x" }, runs);
            Assert.True(command.CanExecute(null));
            canRun = false;
            // One registered command refusing is enough to make the whole composite refuse.
            Assert.False(command.CanExecute(null));

            runs.Clear();
            // RegisterOnlyCommand drops the earlier two commands: only the new one runs, and
            // CanExecute turns true again although canRun is still false.
            command.RegisterOnlyCommand(3, new DelegateCommand<object>(p => runs.Add("only")));
            command.Execute(null);
            Assert.Equal(new[] { "only" }, runs);
            Assert.True(command.CanExecute(null));
        }

        [Fact]
        public void PageSwitchReachesTheSubscribersOnly()
        {
            var received = new List<string>();
            System.Action<NotifySwitchPageEventArgs> first = e => received.Add("first " + e.OldPage + ">" + e.NewPage);
            System.Action<NotifySwitchPageEventArgs> second = e => received.Add("second " + e.OldPage + ">" + e.NewPage);
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(first);
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(second);
            AppSolution.GetEvent<NotifySwitchPageEvent>().Unsubscribe(second);

            AppSolution.GetEvent<NotifySwitchPageEvent>().Publish(new NotifySwitchPageEventArgs((int)PageId.StartPage, (int)PageId.EditingPage));
            // GetEvent is reached through a static accessor, so first is removed again after the
            // publish and cannot collect events published by other tests.
            AppSolution.GetEvent<NotifySwitchPageEvent>().Unsubscribe(first);

            Assert.Equal(new[] { "first 1>10" }, received);
        }
    }
}
