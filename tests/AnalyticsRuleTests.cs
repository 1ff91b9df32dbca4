/*
 * Exercises the analytics validation attributes directly, the Validator on sample event classes,
 * and EventWriter's file rotation in temporary folders. Validator failures are caught with
 * Record.Exception so that the message chain can be inspected. The writer tests follow files from
 * the processing folder to numbered files in the output folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixrero.Analytics;
using Xunit;

namespace Tests
{
	/// <summary>The rules the analytics jobs rest on: validator attributes, the validator's walk and the event files' rotation.</summary>
	public class AnalyticsRuleTests
	{
		[AnalyticEventType("rule_event", 1)]
		class RuleEvent
		{
			[AnalyticRange(0, 10)] public int count;
			[AnalyticLength(3)] public string code = "ab";
			[AnalyticRequired] public object needed = new object();
			public Inner inner = new Inner();
			public List<Inner> items = new List<Inner>();
		}

		class Inner
		{
			[AnalyticRange(0f, 1f)] public float ratio;
			public Inner self;
		}

		/// <summary>
		/// Returns null when validation passes; otherwise returns the thrown exception, whose
		/// InnerException chain names the failing member.
		/// </summary>
		static Exception Validate(RuleEvent e) { return Record.Exception(() => new Validator().Execute(e)); }

		[Fact]
		public void RangeIsInclusiveAndTypeStrict()
		{
			var range = new AnalyticRangeAttribute(0, 10);
			// Both ends of the range are accepted. The value's type must match the bounds' type:
			// an int range rejects 5f and a float range rejects 1.
			range.Validate(0);
			range.Validate(10);
			Assert.Throws<FormatException>(() => range.Validate(11));
			Assert.Throws<FormatException>(() => range.Validate(5f));
			Assert.Throws<FormatException>(() => range.Validate(null));
			Assert.Throws<FormatException>(() => new AnalyticRangeAttribute(0f, 1f).Validate(1));
		}

		[Fact]
		public void LengthCapsStringsAndCollectionsAndRejectsOthers()
		{
			var length = new AnalyticLengthAttribute(2);
			// A length of 2 accepts a two-character string or a two-element array. A three-element
			// list fails, and so does null.
			length.Validate("ab");
			length.Validate(new[] { 1, 2 });
			Assert.Throws<FormatException>(() => length.Validate("abc"));
			Assert.Throws<FormatException>(() => length.Validate(new List<int> { 1, 2, 3 }));
			Assert.Throws<FormatException>(() => length.Validate(null));
			Assert.Throws<FormatException>(() => new AnalyticRequiredAttribute().Validate(null));
		}

		[Fact]
		public void ValidatorWalksMembersNestedObjectsAndCollections()
		{
			Assert.Null(Validate(new RuleEvent()));
			// A failing member is reported one level down, in InnerException. A failure inside a
			// list element sits two levels down, under "Index 1 is invalid!".
			Assert.Contains("Member count is invalid", Validate(new RuleEvent { count = 11 }).InnerException.Message);
			Assert.Contains("Member needed is invalid", Validate(new RuleEvent { needed = null }).InnerException.Message);

			var nested = Validate(new RuleEvent { inner = new Inner { ratio = 2f } });
			Assert.Contains("Member inner is invalid", nested.InnerException.Message);

			var listed = Validate(new RuleEvent { items = new List<Inner> { new Inner(), new Inner { ratio = -1f } } });
			Assert.Equal("Index 1 is invalid!", listed.InnerException.InnerException.Message);

			var cyclic = new RuleEvent();
			cyclic.inner.self = cyclic.inner;
			// The inner object points to itself, and validation still finishes without error, so
			// the walk does not revisit an object it has already seen.
			Assert.Null(Validate(cyclic));
			// Inner has no AnalyticEventType attribute, so Execute rejects it outright.
			Assert.Throws<ArgumentException>(() => new Validator().Execute(new Inner()));
		}

		static string NewDir() { return HostProcess.NewDataDir(); }

		[Fact]
		public void WriterSeedsItsCounterPastExistingFilesAndPublishesLeftovers()
		{
			string processing = NewDir(), output = NewDir();
			File.WriteAllText(Path.Combine(output, "3.json"), "x\n");
			File.WriteAllText(Path.Combine(output, "7.json"), "x\n");
			File.WriteAllText(Path.Combine(processing, "current.json"), "left over\n");

			var writer = new EventWriter(processing, output);
			// Existing files 3 and 7 seed the counter past the highest number, so the leftover
			// current.json is published as 8. The new event then lands in 9 when Close publishes
			// it, with a trailing newline.
			writer.Initilize();
			writer.WriteToDisk("{\"a\":1}");
			writer.Close();

			Assert.Equal("left over\n", File.ReadAllText(Path.Combine(output, "8.json")));
			Assert.Equal("{\"a\":1}\n", File.ReadAllText(Path.Combine(output, "9.json")));
		}

		[Fact]
		public void WriterRotatesAtTheEventCountAndSizeLimits()
		{
			string processing = NewDir(), output = NewDir();
			var writer = new EventWriter(processing, output);
			writer.Initilize();
			// The 1024th event fills 0.json and rotates it. The 1025th "{}" starts a new current
			// file.
			for (int i = 0; i < 1025; i++) writer.WriteToDisk("{}");
			Assert.Equal(1024, File.ReadAllLines(Path.Combine(output, "0.json")).Length);

			string big = new string('x', 70 * 1024);
			// "{}" plus one 70 KiB line fit, but a second 70 KiB line would exceed the size limit,
			// so 1.json is published with 2 lines first. The limit therefore lies above about 70
			// KiB and at or below 129 KiB, because a single 129 KiB line is refused.
			writer.WriteToDisk(big);
			writer.WriteToDisk(big);
			Assert.Equal(2, File.ReadAllLines(Path.Combine(output, "1.json")).Length);
			Assert.Throws<Exception>(() => writer.WriteToDisk(new string('x', 129 * 1024)));
			writer.Close();
			// Close publishes the file holding the second big line as 2.json.
			Assert.Single(File.ReadAllLines(Path.Combine(output, "2.json")));
		}
	}
}
