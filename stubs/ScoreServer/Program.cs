// Stand-in for the online score server that Program.Conn in src/ talks to. It keeps Info texts
// under Block and Nid and answers the actions Read, Input, Modify, Delete and ReadAllbyBlock.
// The records in records.txt (Block, Nid and Info, tab-separated) are loaded at start, the rest
// live in memory. The Key is not checked.
using System.Collections.Concurrent;

var records = new ConcurrentDictionary<(string Block, string Nid), string>();
foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "records.txt"))) {
    var fields = line.Split('\t', 3);
    if (fields.Length == 3) records[(fields[0], fields[1])] = fields[2];
}

var app = WebApplication.Create(args);
app.MapGet("/", (string Action, string Block, string Nid, string Info) => {
    switch (Action) {
        case "Read":
            return Results.Text(records.TryGetValue((Block, Nid), out var info) ? info : "");
        case "Input":
        case "Modify":
            records[(Block, Nid)] = Info;
            return Results.Text(Action + " " + Block + "#" + Nid + " OK");
        case "Delete":
            return Results.Text(records.TryRemove((Block, Nid), out _) ? "Delete " + Block + "#" + Nid + " OK" : "Not found");
        case "ReadAllbyBlock":
            // One record a line: number, Block, Block#Nid and Info, joined by ":|".
            var all = records.Where(r => r.Key.Block == Block).Select((r, i) => i + 1 + ":|" + Block + ":|" + Block + "#" + r.Key.Nid + ":|" + r.Value + "\r\n");
            return Results.Text(string.Concat(all));
        default:
            return Results.BadRequest();
    }
});
app.Run();
