// Stand-in for the game's web server (not its code): on 127.0.0.1:PORT, any path ending in
// /getVersion answers {"version":"VERSION"}, a form posted to a path ending in /sendEmail goes into
// the outbox, printed one entry a line, and anything else is 404. Usage: Server PORT VERSION
public static class Server
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        var app = builder.Build();
        app.Urls.Add("http://127.0.0.1:" + args[0]);
        app.Run(async context =>
        {
            string path = context.Request.Path.Value ?? "";
            if (path.EndsWith("/getVersion"))
            {
                await context.Response.WriteAsJsonAsync(new { version = args[1] });
            }
            else if (path.EndsWith("/sendEmail") && context.Request.HasFormContentType)
            {
                var form = await context.Request.ReadFormAsync();
                Console.WriteLine("outbox: " + string.Join("; ", form.Select(f => f.Key + "=" + f.Value)));
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        });
        app.Start();
        Console.WriteLine("listening on http://127.0.0.1:" + args[0]);
        app.WaitForShutdown();
    }
}
