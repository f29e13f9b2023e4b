/*
 * Queries an instrument over RS232 with two-letter text commands through the base provider's
 * SendCommand, and returns the replies as strings with any leading '*' removed. Body and camera
 * status replies are mapped to a three-state enum by substring search.
 */
using System;
using System.Linq;
using System.IO.Ports;
using Talvovik.Common.Utils;

namespace RS232CommuicationProviders
{
  public class BeamPeekController : RS232OphirControllerBase
  {

    public event ReceivedPacketsEventHandler PacketsReceived;

    public BeamPeekController(Logger log)
      : base(log)
    {
      m_log = log;
    }

    protected override void SetDataReceivedHandler()
    {
      m_serialDataReceivedEventHandler = null;
    }

    public override string GetControllerVersion()
    {
      return m_rs232CommunicationProvider.SendCommand("VE");
    }

    public string GetSerialNumber()
    {
      return m_rs232CommunicationProvider.SendCommand("SN").TrimStart('*');
    }
    /// <summary>
    /// Sends four serial-number queries one after another and joins the replies into labelled
    /// fields.
    /// </summary>
    public string GetAllSerialNumbers()
    {
      return "BP: " + m_rs232CommunicationProvider.SendCommand("SN").TrimStart('*') +
        ", Camera: " + m_rs232CommunicationProvider.SendCommand("SC").TrimStart('*') +
        ", Juno: " + m_rs232CommunicationProvider.SendCommand("SP").TrimStart('*') + 
        ", Sensor: " + m_rs232CommunicationProvider.SendCommand("SE").TrimStart('*');
    }

    public string GetBodyTemp()
    {
      return m_rs232CommunicationProvider.SendCommand("TB").TrimStart('*');
    }
    public enum sensor_state { ok, warning, over };
    /// <summary>
    /// Checks "ok" before "warning", so a reply containing both maps to ok; any other reply,
    /// including an empty one, maps to over. The matches are case-sensitive.
    /// </summary>
    public sensor_state GetBodyState()
    {
      string stateValue = m_rs232CommunicationProvider.SendCommand("BI").TrimStart('*');
      if (stateValue.Contains("ok"))
        return sensor_state.ok;

      if (stateValue.Contains("warning"))
        return sensor_state.warning;
      
      return sensor_state.over;
    }

    public string GetCamTemp()
    {
      return m_rs232CommunicationProvider.SendCommand("TC").TrimStart('*');
    }

    public sensor_state GetCamState()
    {
      string stateValue = m_rs232CommunicationProvider.SendCommand("CI").TrimStart('*');
      if (stateValue.Contains("ok"))
        return sensor_state.ok;

      if (stateValue.Contains("warning"))
        return sensor_state.warning;

      return sensor_state.over;
    }

    public string GetFocalPlaneOffset()
    {
      return m_rs232CommunicationProvider.SendCommand("FO").TrimStart('*');
    }

    /// <summary>
    /// Sends "SF " followed by the offset text as given, and returns the reply untrimmed, unlike
    /// the getters.
    /// </summary>
    public string SetFocalPlaneOffset(string offset)
    {
      return m_rs232CommunicationProvider.SendCommand("SF " + offset);
    }

    public string GetXOffset()
    {
      return m_rs232CommunicationProvider.SendCommand("XO").TrimStart('*');
    }

    public string GetYOffset()
    {
      return m_rs232CommunicationProvider.SendCommand("YO").TrimStart('*');
    }

    protected override void PrepareAndSendCommand(string response, params byte[] command)
    {

    }
  }
}
