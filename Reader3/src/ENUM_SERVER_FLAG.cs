// .NET 列挙型
// -----------
// .NET を使用して、COM 列挙型を表す。
public enum ENUM_SERVER_FLAG
{    
  
  // *** 定数 *** 
  // 
  // ライセンスサーバーから該当するファイルを読み込んだ際はただちに操作を終了します
  NSPRO_RET_ON_FIRST = 1,
  
  // ライセンスサーバーから該当するファイルをすべて読み込みます
  NSPRO_GET_ALL_SERVERS = 2,
  
  // ライセンスサーバーで存在するファイルを読み込んだ際はただちに操作を終了します
  NSPRO_RET_ON_FIRST_AVAILABLE = 4,
}

// .NET 列挙型
// -----------
// .NET を使用して、COM 列挙型を表す。
public enum PROTOCOL_FLAG
{
  
  // *** 定数 *** 
  // 
  // TCPプロトコルを検索します
  NSPRO_TCP_PROTOCOL = 1,
  
  // IPXプロトコルを検索します
  NSPRO_IPX_PROTOCOL = 2,
  
  // NetBEUIプロトコルを検索します
  NSPRO_NETBEUI_PROTOCOL = 4,
  
  // SAPプロトコルを検索します
  NSPRO_SAP_PROTOCOL = 8,
}
