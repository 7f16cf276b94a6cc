global using Protocol;
global using ProtocolBufferData;
