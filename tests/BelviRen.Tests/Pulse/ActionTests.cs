using System.Collections.Generic;
using Pulse;
using Pulse.Actions.Interval;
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
			sequence.Step(150);

			Assert.Equal(200, sequence.Duration);
			Assert.Equal(0.5f, second[second.Count - 1], 3);
			Assert.False(sequence.IsDone);
		}

		[Fact]
		public void EndingAnUnfinishedActionSetsItsFinalValue()
		{
			var value = 0;
			var repeat = new RepeatIntervalAction(new InterpolateIntervalAction<int>().WithParameters(100, 0, 8, MathHelper.LinearInterpolation, v => value = v), 3);

			repeat.Begin();
			repeat.Step(30);
			repeat.End();

			Assert.Equal(8, value);
			Assert.True(repeat.IsDone);
		}
	}
}
