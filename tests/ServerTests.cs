/*
 * Checks the game's network features against a local responder created on a free port and passed
 * to Game.Play as proxyPort: the version check at start, the feedback form and the about window.
 * Each ServerStub is built with the version string it reports. Once it is disposed, nothing
 * listens on the port, and the tests use this to make requests fail. Requests appear in the output
 * log as WWW GET or WWW POST lines, and posted forms are read from the responder's Outbox.
 */
using System.Linq;
using Xunit;

// Version check, about window and feedback form, with the server stand-in on a free local port.
public class ServerTests
{
    [Fact]
    public void NewerVersionShowsTheUpdatePromptAndSameVersionOrNoServerShowNothing()
    {
        int port = Game.FreePort();
        using (new ServerStub(port, "1.6"))
        {
            // When 1.6 is reported, the update prompt shows, and both confirm, which opens the
            // download page, and cancel hide it.
            Game.Play(proxyPort: port);
            Assert.True(Game.Find("AutoVersionCheck").activeSelf);
            Assert.Contains("OpenURL http://dino.pridatia.example/", Game.Run("click UIManager OnUpdateConfirmButtonClicked"));
            Assert.False(Game.Find("AutoVersionCheck").activeSelf);

            Game.Play(proxyPort: port);
            Game.Run("click UIManager OnUpdateCancelButtonClicked");
            Assert.False(Game.Find("AutoVersionCheck").activeSelf);
        }
        using (new ServerStub(port, "1.5"))
        {
            // A reported 1.5 counts as no update, so the prompt stays hidden.
            Game.Play(proxyPort: port);
            Assert.False(Game.Find("AutoVersionCheck").activeSelf);
        }
        // With the responder disposed, the check fails with a WWW error and the prompt stays
        // hidden.
        Assert.Contains("WWW error", Game.Play(proxyPort: port));
        Assert.False(Game.Find("AutoVersionCheck").activeSelf);
    }

    [Fact]
    public void FeedbackPostsTheFormOnceInTenSecondsAndTellsHowItWent()
    {
        int port = Game.FreePort();
        using (var server = new ServerStub(port, "1.5"))
        {
            Game.Play(proxyPort: port);
            // Content sent without a telephone number shows the format error, keeps the window
            // open and posts nothing.
            Game.Run("detect Raptor", "wait 3", "click PlayMenuPanel OnContactButtonClicked", "type ContentLabel Hi", "click PlayMenuPanel OnSendEmailButtonClicked");
            Assert.True(Game.Find("FormatErrorLabel").activeSelf);
            Assert.True(Game.Find("ContactConfirmWindow").activeSelf);
            Assert.Empty(server.Outbox());

            Game.Run("type TelLabel 123456", "type ContentLabel Roars too loud", "click PlayMenuPanel OnSendEmailButtonClicked", "wait 0.1");
            // A valid form is posted once in the receiver, tel, content layout shown here, and
            // then SendOk shows and the window closes.
            Assert.Equal("outbox: receiver=feedback@mail.example; tel=123456; content=Roars too loud", server.Outbox(1).Single());
            Assert.True(Game.Find("SendOk").activeSelf);
            Assert.False(Game.Find("ContactConfirmWindow").activeSelf);

            // About 5 s later a second send is not posted but still closes the window, so sends
            // are limited to one in ten seconds.
            string output = Game.Run("wait 5", "click PlayMenuPanel OnContactButtonClicked", "click PlayMenuPanel OnSendEmailButtonClicked");
            Assert.DoesNotContain("WWW POST", output);
            Assert.False(Game.Find("ContactConfirmWindow").activeSelf);
            Assert.Single(server.Outbox());
        }
        // Another 6 s takes the time past the ten seconds, and with nothing listening the send
        // fails and SendFailed shows.
        Game.Run("wait 6", "click PlayMenuPanel OnContactButtonClicked", "click PlayMenuPanel OnSendEmailButtonClicked", "wait 0.1");
        Assert.True(Game.Find("SendFailed").activeSelf);
    }

    [Fact]
    public void AboutShowsTheServersVersionAndAsksOnceMoreAfterAFailedStartCheck()
    {
        int port = Game.FreePort();
        // Nothing is listening yet, so the start check fails and About makes its own GET, which
        // shows the failed label.
        Game.Play(proxyPort: port);
        Game.Run("detect Raptor", "wait 1");
        string output = Game.Run("click PlayMenuPanel OnAboutButtonClicked", "wait 0.1");
        Assert.Contains("WWW GET", output);
        Assert.True(Game.Find("VersionFailedLabel").activeSelf);

        using (new ServerStub(port, "1.7"))
        {
            // Closing and reopening About while a 1.7 responder runs fetches the version again and
            // shows 1.7.
            Game.Run("click PlayMenuPanel OnUpdateCloseButtonClicked", "click PlayMenuPanel OnAboutButtonClicked", "wait 0.1");
            Assert.Equal("1.7", Game.Find<UILabel>("NewVersionLabel").text);
            Assert.False(Game.Find("VersionFailedLabel").activeSelf);
            Assert.Contains("OpenURL http://dino.pridatia.example/", Game.Run("click PlayMenuPanel OnUpdateButtonClicked"));
            Assert.False(Game.Find("UpdateConfirmWindow").activeSelf);

            // After a new Play whose start check succeeds, About uses that version without another
            // GET.
            Game.Play(proxyPort: port);
            Game.Run("detect Raptor", "wait 1");
            Assert.DoesNotContain("WWW GET", Game.Run("click PlayMenuPanel OnAboutButtonClicked", "wait 0.1"));
            Assert.Equal("1.7", Game.Find<UILabel>("NewVersionLabel").text);
        }
    }
}
