/*
 * Round-trips values through the JSON serializer's text form, and checks the defaults for missing
 * keys and the rejection of malformed text.
 */
using System;
using ni.serialization;
using ni.utils.str;
using Xunit;

public class JsonSerializerTests
{
	[Fact]
	public void WrittenValuesReadBackFromText()
	{
		JsonSerializer writer = new JsonSerializer();
		// Quotes and a newline must be escaped on write and restored on read.
		writer.add("name", "Hermes \"the\" messenger\n");
		writer.add("gold", 120);
		writer.add("speed", 1.5f);
		// This value is beyond int range, so it needs the long path.
		writer.add("ticks", 9000000000L);
		writer.add("flying", true);
		writer.addObject("home").add("city", Str.create("Olympus"));
		JsonSerializer.Array workers = writer.addArray("workers");
		workers.addItem().add("id", 1);
		workers.addItem().add("id", 2);

		JsonSerializer reader = JsonSerializer.createFromText(writer.serialize());

		Assert.Equal("Hermes \"the\" messenger\n", reader.getString("name"));
		Assert.Equal(120, reader.getInt("gold"));
		Assert.Equal(1.5f, reader.getFloat("speed"));
		Assert.Equal(9000000000L, reader.getLong("ticks"));
		Assert.True(reader.getBool("flying"));
		// Assert.Same requires the read Str to be the very instance that Str.create returns for
		// that text.
		Assert.Same(Str.create("Olympus"), reader.getObject("home").getStr("city"));
		Assert.Equal(2, reader.getArray("workers").size());
		Assert.Equal(2, reader.getArray("workers").getItem(1).getInt("id"));
		// Keys come back in the order they were added.
		Assert.Equal(new[] { "name", "gold", "speed", "ticks", "flying", "home", "workers" }, reader.getKeys());
	}

	[Fact]
	public void MissingKeysGiveDefaults()
	{
		JsonSerializer reader = JsonSerializer.createFromText("{\"a\": 1, \"list\": []}");

		Assert.Equal(7, reader.getInt("b", 7));
		Assert.Equal("none", reader.getString("b", "none"));
		Assert.False(reader.getInt("b", out int _));
		// A missing array is null, while an empty one is present with size zero.
		Assert.Null(reader.getArray("b"));
		Assert.Equal(0, reader.getArray("list").size());
	}

	/// <summary>
	/// A trailing comma, a missing colon, an unterminated string, an unclosed array and a
	/// misspelled literal must each throw a FormatException or a subtype of it.
	/// </summary>
	[Theory]
	[InlineData("{\"a\": 1,}")]
	[InlineData("{\"a\" 1}")]
	[InlineData("{\"a\": \"unterminated}")]
	[InlineData("[1, 2")]
	[InlineData("{\"a\": tru}")]
	public void MalformedTextIsRejected(string text)
	{
		Assert.ThrowsAny<FormatException>(() => JsonSerializer.createFromText(text));
	}
}
