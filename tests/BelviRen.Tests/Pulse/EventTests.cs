/*
 * Drives button and checkbox nodes with touch, move and up events, then checks their Down flag and
 * their Clicked event. It also checks a state machine that receives their signals through
 * SignalEventTranslator. Placed gives every node the same 100 by 50 touch area at the origin, so
 * the two touches below fall inside and outside it.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Input;
using Pulse.Rules;
using Pulse.Scene;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class EventTests
	{
		/// <summary>
		/// Inside at (10, 10) lies in the 100 by 50 area; Outside at (300, 10) lies past its right
		/// edge at x = 100.
		/// </summary>
		static readonly Touch Inside = new Touch(new Point(10, 10), 0);
		static readonly Touch Outside = new Touch(new Point(300, 10), 1);

		static T Placed<T>(T node) where T : Node
		{
			node.TouchableArea = new Rectangle(0, 0, 100, 50);
			// Runs one update with zero elapsed time before any event is dispatched.
			node.Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero));
			return node;
		}

		[Fact]
		public void ButtonSignalsMoveTheStateMachine()
		{
			var button = Placed(new ButtonNode(null, null));
			var machine = new ExclusiveState();
			var idle = new ExclusiveState { ParentState = machine };
			var pressed = new ExclusiveState { ParentState = machine };
			var clicked = new FinalState { ParentState = machine };
			// A StateChanged signal carrying true moves idle to pressed, and a later Clicked
			// signal moves pressed to the final state.
			idle.AddTransition(new RuleTransition(pressed) { Rule = new SignalRule<bool>(button, "StateChanged", true) });
			pressed.AddTransition(new RuleTransition(clicked) { Rule = new SignalRule(button, "Clicked") });
			// Forwards the button's signals to the machine as events, which is how the rules above
			// get to see them.
			SignalEventTranslator.Register<bool>(button, "StateChanged", machine);
			SignalEventTranslator.Register(button, "Clicked", machine);
			machine.Start();

			button.DispatchEvent(new TouchEvent(Inside));
			Assert.Equal(StateStatus.Entered, pressed.Status);

			// A release inside the area clears Down and sends the click on to the final state.
			button.DispatchEvent(new UpEvent(Inside, Inside));
			Assert.False(button.Down);
			Assert.Equal(StateStatus.Entered, clicked.Status);
		}

		[Fact]
		public void ButtonReleasedOutsideDoesNotClick()
		{
			var button = Placed(new ButtonNode(null, null));
			var clicks = 0;
			button.Clicked += () => clicks++;

			button.DispatchEvent(new TouchEvent(Inside));
			// Moving out of the area already clears Down, so the release that follows is not
			// counted as a click.
			button.DispatchEvent(new MoveEvent(Inside, Outside));
			Assert.False(button.Down);
			button.DispatchEvent(new UpEvent(Inside, Outside));

			Assert.Equal(0, clicks);
		}

		[Fact]
		public void CheckBoxHasToggledWhenItsClickArrives()
		{
			var box = Placed(new CheckBoxNode(null, null));
			bool? seen = null;
			// Records Down at the moment Clicked fires, so a value of true shows the box toggled
			// before its click handlers ran.
			box.Clicked += () => seen = box.Down;

			box.DispatchEvent(new TouchEvent(Inside));
			box.DispatchEvent(new UpEvent(Inside, Inside));

			Assert.True(seen);
		}
	}
}
