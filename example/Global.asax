<%@ Application Language="C#" %>
<script runat="server">
    // The host's part: the UDP heartbeat listener runs while the application does.
    void Application_Start(object sender, EventArgs e)
    {
        FaceMachines.Services.UDPHelp.StartReceive();
    }

    void Application_End(object sender, EventArgs e)
    {
        FaceMachines.Services.UDPHelp.StopReceive();
    }
</script>
