/*
 * Exercises the Dapper-based data store against a temporary SQLite file, using a translation row
 * keyed on two of its three columns. The static constructor maps the record's properties to the
 * table's differently named columns once for the class. Open makes the connection and table. Each
 * test then reopens the same file, which proves the changes reached the database and not only the
 * in-memory set.
 */
using Cydevex.Extensions.Dapper;
using Cydevex.Extensions.DataStore;
using Dapper.FastCrud;
using Microsoft.Data.Sqlite;

namespace JukeDoX4.Tests.Foundation;

public class DapperDataStoreTests
{
    public sealed record Translation : IDataStoreItem
    {
        public string From { get; init; } = "";
        public string LanguageText { get; init; } = "";
        public string To { get; init; } = "";

        /// <summary>
        /// The key is From plus LanguageText, matching the table's composite primary key, which
        /// leaves To as the only changeable value.
        /// </summary>
        public object[] GetKey() => [From, LanguageText];
    }

    private sealed class TranslationStore(SqliteConnection connection) : DapperDataStore(connection)
    {
        public override void Initialize()
        {
            using var command = Connection.CreateCommand();
            command.CommandText = """
                CREATE TABLE IF NOT EXISTS "Translation" (
                    "TranslateFrom" TEXT NOT NULL, "Language" TEXT NOT NULL, "TranslateTo" TEXT NOT NULL,
                    PRIMARY KEY ("TranslateFrom", "Language"))
                """;
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// FastCrud's registration is global, so a static constructor runs it once before any test
    /// touches the entity.
    /// </summary>
    static DapperDataStoreTests()
    {
        OrmConfiguration.RegisterEntity<Translation>()
            .SetDialect(SqlDialect.SqLite)
            .SetTableName("Translation")
            .SetProperty(x => x.From, mapping => mapping.SetDatabaseColumnName("TranslateFrom").SetPrimaryKey(true))
            .SetProperty(x => x.LanguageText, mapping => mapping.SetDatabaseColumnName("Language").SetPrimaryKey(true))
            .SetProperty(x => x.To, mapping => mapping.SetDatabaseColumnName("TranslateTo"));
    }

    private static TranslationStore Open(string path)
    {
        // With pooling off, a closed connection is not kept open in a pool, so the file can be
        // deleted afterwards.
        var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ConnectionString);
        connection.Open();
        var store = new TranslationStore(connection);
        // Initialize has to run before any set is used, so the table exists.
        store.Initialize();
        return store;
    }

    [Fact]
    public void A_set_adds_changes_removes_and_undoes_rows_under_a_composite_key()
    {
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.db");
        using (var store = Open(path))
        {
            var set = store.Set<Translation>();
            set.Load();
            set.Add(new Translation { From = "犬", LanguageText = "en", To = "dog" });
            set.Add(new Translation { From = "犬", LanguageText = "fr", To = "chien" });
            set.Change(new Translation { From = "犬", LanguageText = "en", To = "hound" });
            // Remove matches by key, so To can be left empty.
            set.Remove(new Translation { From = "犬", LanguageText = "fr" });

            Assert.Equal(["hound"], set.Local.Select(x => x.To));
            // Adding a key that is already present throws.
            Assert.Throws<InvalidOperationException>(() => set.Add(new Translation { From = "犬", LanguageText = "en", To = "x" }));

            // Undo reverses only the last step, the removal, so "chien" comes back after "hound".
            set.Undo();

            Assert.Equal(["hound", "chien"], set.Local.Select(x => x.To));
            Assert.Equal("chien", set.Find(new Translation { From = "犬", LanguageText = "fr" })?.To);
            Assert.True(store.HasChanges());
            // The three writes are the two adds and the change left after the undo.
            Assert.Equal(3, store.SaveChanges());
            Assert.False(store.HasChanges());
        }

        using (var store = Open(path))
        {
            var set = store.Set<Translation>();
            set.Load();

            // The rows are ordered by language because the read order is not fixed.
            Assert.Equal(
                [("犬", "en", "hound"), ("犬", "fr", "chien")],
                set.Local.Select(x => (x.From, x.LanguageText, x.To)).OrderBy(x => x.LanguageText));
        }
        File.Delete(path);
    }

    [Fact]
    public void Undoing_the_removal_of_a_row_not_in_the_local_list_writes_it_back()
    {
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.db");
        var row = new Translation { From = "猫", LanguageText = "en", To = "cat" };
        using (var store = Open(path))
        {
            store.Set<Translation>().Add(row);
        }

        using (var store = Open(path))
        {
            var set = store.Set<Translation>();
            // The set was never loaded, so the row is removed while it is absent from Local.
            set.Remove(row);
            Assert.Empty(set.GetLatest());

            set.Undo();

            Assert.Equal([row], set.GetLatest());
            // Undo writes the row back to the database without putting it into Local.
            Assert.Empty(set.Local);
        }
        File.Delete(path);
    }
}
