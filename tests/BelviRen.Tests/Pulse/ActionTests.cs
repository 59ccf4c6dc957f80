/*
 * Steps Pulse interval actions by hand in milliseconds. The tests cover interpolated values and
 * the Done event, leftover time carried along a sequence, a repeat built by ActionBuilder from
 * scene resources, and End on an unfinished repeat.
 */
using System.Collections.Generic;
using Pulse;
using Pulse.Actions.Interval;
using Pulse.Resource.SceneBin;
using Pulse.Scene.BinBuilders;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class ActionTests
	{
		[Fact]
		public void InterpolationFollowsTimeAndReportsDoneOnce()
		{
			var values = new List<float>();
			var done = 0;
			var action = new InterpolateIntervalAction<float>()
				.WithParameters(100, 0f, 10f, MathHelper.LinearInterpolation, values.Add);
			action.Done += () => done++;

			action.Begin();
			Assert.False(action.Step(50));
			// 50 + 60 passes 100, so the value stops at 10 and Step returns true. The later step
			// of 10 adds no value and raises no second Done.
			Assert.True(action.Step(60));
			Assert.True(action.Step(10));

			Assert.Equal(new[] { 5f, 10f }, values);
			Assert.Equal(1, done);
		}

		[Fact]
		public void SequenceCarriesLeftOverTimeToTheNextAction()
		{
			var second = new List<float>();
			var first = new InterpolateIntervalAction<float>().WithParameters(100, 0f, 1f, MathHelper.LinearInterpolation, v => { });
			var next = new InterpolateIntervalAction<float>().WithParameters(100, 0f, 1f, MathHelper.LinearInterpolation, second.Add);
			var sequence = new SequenceIntervalAction(new AbstractIntervalAction[] { first, next });

			sequence.Begin();
			// The first action ends after 100 ms and its 50 ms of leftover time moves the second
			// halfway, to 0.5. The sequence lasts 100 + 100 = 200.
			sequence.Step(150);

			Assert.Equal(200, sequence.Duration);
			Assert.Equal(0.5f, second[second.Count - 1], 3);
			Assert.False(sequence.IsDone);
		}

		/// <summary>
		/// A scene's sequence of a 100 ms wait repeated three times, then a 50 ms wait, as the
		/// builder makes it: the repeat takes its 300 ms before the next wait starts.
		/// </summary>
		[Fact]
		public void RepeatInASequenceTakesItsOwnTimeBeforeTheNextActionStarts()
		{
			var resources = new ActionResource[] {
				new EmptyActionResource { ActionType = ActionResource.EmptyAction, Duration = 100 },
				new RepeatActionResource { ActionType = ActionResource.RepeatAction, Iterations = 3, ChildIndex = 1 },
				new EmptyActionResource { ActionType = ActionResource.EmptyAction, Duration = 50 },
				new ActionContainerResource { ActionType = ActionResource.SequenceAction, Children = new[] { 2, 1 } }
			};
			var actions = new ActionBuilder().BuildActions(new[] { 0, 1, 2, 3 }, resources).Actions;
			var nextStarted = false;
			actions[2].Beginning += () => nextStarted = true;
			var sequence = actions[3];

			sequence.Begin();
			// Two steps of 100 cover two repeats. The third step finishes the 300 ms repeat and
			// starts the 50 ms wait without finishing the sequence, and the final 50 ms finishes
			// it, for 350 in total.
			sequence.Step(100);
			sequence.Step(100);
			Assert.False(nextStarted);
			Assert.False(sequence.Step(100));
			Assert.True(nextStarted);
			Assert.True(sequence.Step(50));
			Assert.Equal(350, sequence.Duration);
		}

		[Fact]
		public void EndingAnUnfinishedActionSetsItsFinalValue()
		{
			var value = 0;
			// An integer interpolation from 0 to 8 over 100 ms, repeated three times. After only
			// 30 ms, End must still set the final 8 and mark the repeat done.
			var repeat = new RepeatIntervalAction(new InterpolateIntervalAction<int>().WithParameters(100, 0, 8, MathHelper.LinearInterpolation, v => value = v), 3);

			repeat.Begin();
			repeat.Step(30);
			repeat.End();

			Assert.Equal(8, value);
			Assert.True(repeat.IsDone);
		}
	}
}
