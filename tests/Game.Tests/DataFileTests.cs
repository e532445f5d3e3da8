/*
 * DataSerializer keeps a string dictionary as a file named after its key in the data folder. A
 * second Serialize under the same key replaces the whole record, so "name" from the first write is
 * gone. After Remove, Deserialize returns null. PendingDataController saves, reads and removes one
 * pending stage result in the same way.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DataFileTests : EngineTest {
	[Fact]
	public void SerializerWritesADictionaryReadsItBackAndRemovesIt() {
		DataSerializer.Serialize("save", new Dictionary<string, string> { { "coins", "120" }, { "name", "Ann" } });
		DataSerializer.Serialize("save", new Dictionary<string, string> { { "coins", "7" } });
		// The equality compares whole dictionaries, so any key left over from the first write
		// would fail it.
		Assert.Equal(new Dictionary<string, string> { { "coins", "7" } }, DataSerializer.Deserialize("save"));
		DataSerializer.Remove("save");
		Assert.False(File.Exists(Path.Combine(dataPath, "save")));
		Assert.Null(DataSerializer.Deserialize("save"));
	}

	[Fact]
	public void PendingStageResultIsSavedReadAndRemoved() {
		PendingDataController pending = new GameObject("Pending").AddComponent<PendingDataController>();
		pending.SavePendingResult(new Dictionary<string, string> { { "stage", "3" }, { "score", "900" } });
		Assert.Equal("900", pending.GetPendingResult()["score"]);
		pending.RemovePendingResult();
		Assert.Null(pending.GetPendingResult());
	}
}
