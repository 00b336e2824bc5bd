/*
 * Defines a small Note model and its SQLiteNote row, then uses them to test the base SQLite
 * storage's events and transactions. SQLiteNote copies Text in each direction only after the base
 * mapping succeeds, and rejects anything that is not a Note. The first test checks that insert,
 * update and remove each raise one event in call order while lookups raise none; the second checks
 * that a rollback discards only the rows written inside the transaction.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Model;
using SharedCore.Storage.BaseSQLite;
using SharedCore.Storage.BaseSQLite.Model;
using SQLite;
using Xunit;

namespace DalviDexPI.Tests.SharedCore
{
    public class Note : IdentifiableObject
    {
        public string Text { get; set; } = string.Empty;
    }

    /// <summary>
    /// Storage row for Note, mapped in both directions by the overrides below.
    /// </summary>
    public class SQLiteNote : SQLiteIdentifiableObject
    {
        [Column("Text")]
        public string Text { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            // Base mapping runs first; if it fails or the model is not a Note, false is returned
            // and Text is not copied.
            if (!base.MapFromModel(modelObject) || !(modelObject is Note note))
            {
                return false;
            }

            Text = note.Text;
            return true;
        }

        public override bool MapToModel(object modelObject)
        {
            // Same guard on the way back: nothing is written into the model unless both checks
            // pass.
            if (!base.MapToModel(modelObject) || !(modelObject is Note note))
            {
                return false;
            }

            note.Text = Text;
            return true;
        }
    }

    [Collection(SQLiteCollection.Name)]
    public class BaseSQLiteStorageTests
    {
        [Fact]
        public async Task InsertUpdateFindAndRemoveRaiseTheirEvents()
        {
            var storage = await TestStorage.Create();
            var events = new List<string>();
            storage.Inserted += (s, e) => events.Add($"Inserted {e.Type.Name} {e.ObjectId}");
            storage.Updated += (s, e) => events.Add($"Updated {e.Type.Name} {e.ObjectId}");
            storage.Removed += (s, e) => events.Add($"Removed {e.Type.Name} {e.ObjectId}");

            var note = new Note { ObjectId = "n1", Text = "first" };
            await storage.InsertOrUpdateObject<SQLiteNote, Note>(note);
            // Inserting writes the new database id back onto the passed model.
            Assert.NotEqual(0, note.DatabaseId);

            // A second save with ObjectId "n1" updates that row instead of adding one, so it
            // raises Updated.
            await storage.InsertOrUpdateObject<SQLiteNote, Note>(new Note { ObjectId = "n1", Text = "second" });
            var other = new Note { ObjectId = "n2", Text = "other" };
            await storage.InsertOrUpdateObject<SQLiteNote, Note>(other);

            var found = await storage.FindAndExtractObject<SQLiteNote, Note>("n1");
            Assert.Equal("second", found.Text);
            // The updated row keeps the database id of the first insert.
            Assert.Equal(note.DatabaseId, found.DatabaseId);
            Assert.Equal((await storage.FindAndExtractObject<SQLiteNote, Note>("n2")).DatabaseId, other.DatabaseId);
            // A null filter returns every row: "n1" and "n2", so 2.
            Assert.Equal(2, (await storage.FindAndExtractObjects<SQLiteNote, Note, List<Note>>(null)).Count);

            // The removed object is returned, not null.
            Assert.NotNull(await storage.FindAndRemoveObject<SQLiteNote, Note>("n1"));
            Assert.Null(await storage.FindAndExtractObject<SQLiteNote, Note>("n1"));

            // Only the three writes and the removal raise events, in call order; the lookups raise
            // none.
            Assert.Equal(new[] { "Inserted Note n1", "Updated Note n1", "Inserted Note n2", "Removed Note n1" }, events);
        }

        [Fact]
        public async Task RolledBackTransactionLeavesNoRows()
        {
            var storage = await TestStorage.Create();
            await storage.InsertOrUpdateObject<SQLiteNote, Note>(new Note { ObjectId = "kept" });

            await storage.BeginTransaction();
            Assert.True(storage.IsInTransaction());
            await storage.InsertOrUpdateObject<SQLiteNote, Note>(new Note { ObjectId = "dropped" });
            // The rollback discards "dropped" but keeps "kept", which was saved before the
            // transaction began.
            await storage.RollbackTransaction();

            Assert.False(storage.IsInTransaction());
            Assert.Null(await storage.FindAndExtractObject<SQLiteNote, Note>("dropped"));
            Assert.NotNull(await storage.FindAndExtractObject<SQLiteNote, Note>("kept"));
        }
    }
}
