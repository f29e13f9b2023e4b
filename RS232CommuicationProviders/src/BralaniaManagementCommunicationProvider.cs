namespace RS232CommuicationProviders
{
  /// <summary>
  /// The type tags of the BRALANIA board's data packets. Each tag is the BralaniaCommands opcode
  /// that asked for the data.
  /// </summary>
  public static class BralaniaManagementCommunicationProvider
  {
    public const byte ReferenceVSerializerType = BralaniaCommands.GET_REF2;
    public const byte TimeStampsSerializerType = BralaniaCommands.TIME_STAMP_DATA;
    public const byte OverallSpeedSerializerType = BralaniaCommands.OVERALL_SPEED_DATA;
    public const byte BralaniaVersionSerializerType = BralaniaCommands.GET_FW_VERSION;
    public const byte RawDataSerializerType = BralaniaCommands.GET_RAW_DATA;
    public const byte PointDataSerializerType = BralaniaCommands.GET_SINGLE_PEAK_RAW_DATA;
    public const byte LineDataSerializerType = BralaniaCommands.GET_SINGLE_SENSOR_RAW_DATA;
  }
}
