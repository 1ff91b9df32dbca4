using System;
using System.Linq;
using FixMath.NET;
using Xunit;

namespace Tests
{
	/// <summary>The rules of the game's own helper classes the simulation and the timers rest on.</summary>
	public class GameRuleTests
	{
		[Fact]
		public void FgRandomIsDeterministicAndStaysInItsBounds()
		{
			var a = new fgRandom(0);
			var b = new fgRandom(0);
			// The upper bound is exclusive, so NextInt(2, 7) gives only 2 to 6: five values.
			var drawn = Enumerable.Range(0, 200).Select(_ => a.NextInt(2, 7)).ToList();
			Assert.Equal(drawn, Enumerable.Range(0, 200).Select(_ => b.NextInt(2, 7)));
			Assert.All(drawn, v => Assert.InRange(v, 2, 6));
			Assert.Equal(5, drawn.Distinct().Count());
			// Equal bounds give that bound.
			Assert.Equal(4, new fgRandom(9).NextInt(4, 4));
			Assert.NotEqual(drawn, Enumerable.Range(0, 200).Select(_ => new fgRandom(1).NextInt(2, 7)));
		}

		[Fact]
		public void WeightedDieRollsInProportionAndZeroWeightsGiveZero()
		{
			var die = new WeightedDie();
			die.AddWeight(1);
			die.AddWeight(0);
			die.AddWeight(3);
			int next = 0;
			var counts = new int[3];
			// The roll function returns 0,1,2,3 in turn against a total weight of 4. Weight 1
			// takes a quarter of 40 rolls, weight 3 the rest, and weight 0 none.
			for (int i = 0; i < 40; i++) counts[die.Roll((min, max) => next++ % max)]++;
			Assert.Equal(new[] { 10, 0, 30 }, counts);

			die.Clear();
			die.AddWeight(0);
			die.AddWeight(0);
			// With every weight zero, face 0 comes back without the roll function being called.
			Assert.Equal(0, die.Roll((min, max) => throw new InvalidOperationException()));
		}

		[Fact]
		public void MoveTowardsStepsAndNeverOvershoots()
		{
			var target = new FixVector3((Fix64)3, Fix64.Zero, (Fix64)4);
			var step = FixVector3.MoveTowards(FixVector3.Zero, target, Fix64.One);
			Assert.Equal(1f, (float)FixVector3.Distance(FixVector3.Zero, step), 3);
			var pos = FixVector3.Zero;
			// Six steps of 1.5 cover 9, more than the distance of 5, and the position must stop
			// exactly on the target.
			for (int i = 0; i < 6; i++) pos = FixVector3.MoveTowards(pos, target, (Fix64)1.5f);
			Assert.Equal(target.x, pos.x);
			Assert.Equal(target.z, pos.z);
		}

		[Fact]
		public void TimeUtilConvertsUnixTimeAndFormatsRemainingTime()
		{
			Assert.Equal(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc), TimeUtil.FromUnixTimeSeconds(1577836800));
			Assert.Equal(DateTimeKind.Utc, TimeUtil.FromUnixTimeMS(1577836800500).Kind);
			Assert.Equal(500, TimeUtil.FromUnixTimeMS(1577836800500).Millisecond);
			// With hours shown the seconds are dropped and the minutes are padded to two digits.
			Assert.Equal("3H 05min", TimeUtil.FormatRemainingTime(new TimeSpan(3, 5, 59)));
			Assert.Equal("4min 09s", TimeUtil.FormatRemainingTime(new TimeSpan(0, 4, 9)));
			// A negative time left shows as zero.
			Assert.Equal("0min 00s", TimeUtil.FormatRemainingTime(TimeSpan.FromMinutes(-2)));
		}
	}
}
