/*
 * Checks that the save binder resolves the save types and lists of tile data, but rejects
 * framework types, other game types, lists of other elements and unknown names, then round-trips a
 * fresh SaveData with the binder attached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

public class SaveRulesTests
{
    [Fact]
    public void BinderAdmitsOnlyTheGamesSaveTypes()
    {
        var binder = new SaveDataBinder();
        string game = typeof(SaveData).Assembly.FullName;
        Assert.Equal(typeof(SaveData), binder.BindToType(game, "SaveData"));
        Assert.Equal(typeof(List<TileData>), binder.BindToType(typeof(List<>).Assembly.FullName, typeof(List<TileData>).FullName));
        Assert.Throws<SerializationException>(() => binder.BindToType(typeof(FileInfo).Assembly.FullName, "System.IO.FileInfo"));
        Assert.Throws<SerializationException>(() => binder.BindToType(game, "Manager"));
        // The list type itself is allowed, yet it fails when its element type is not a save type.
        Assert.Throws<SerializationException>(() => binder.BindToType(typeof(List<>).Assembly.FullName, typeof(List<UnityEngine.GameObject>).FullName));
        Assert.Throws<SerializationException>(() => binder.BindToType(game, "NoSuchType"));

        var stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, new SaveData());
        // Rewind so Deserialize reads what Serialize just wrote.
        stream.Position = 0;
        Assert.IsType<SaveData>(new BinaryFormatter { Binder = binder }.Deserialize(stream));
    }
}
