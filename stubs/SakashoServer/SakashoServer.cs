// Stand-in for the game's server behind the "sakasho" native library. SakashoServer.Install()
// loads the native shim (libsakasho, native/sakasho.c) and registers Dispatch as its one
// dispatcher; each native API call then comes here by name with its callback id and JSON, is
// answered from the in-memory state (ServerState) and the game's master data file, and the answer
// goes back through the shim to the SDK's receiver (SakashoManager), which runs the call's
// onSuccess or onError on the engine's main loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;

public static unsafe class SakashoServer
{
    private static IntPtr library;
    private static delegate* unmanaged[Cdecl]<int, int, byte*, void> answer;

    /// <summary>The state the server answers from; Install starts a new one.</summary>
    internal static ServerState State { get; private set; }

    /// <summary>
    /// Starts the server: a new player state, the master data read from masterDataPath (default:
    /// sakasho-master.json beside this assembly), the other players of players.json, and the native
    /// library's dispatcher set to this server. Calling it again starts over with a new state.
    /// </summary>
    public static void Install(string masterDataPath = null)
    {
        masterDataPath ??= Path.Combine(AppContext.BaseDirectory, "sakasho-master.json");
        State = new ServerState(JsonNode.Parse(File.ReadAllText(masterDataPath)).AsObject(),
            JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sakasho-players.json"))).AsArray());
        if (library == IntPtr.Zero)
        {
            library = NativeLibrary.Load("sakasho", typeof(SakashoServer).Assembly, DllImportSearchPath.AssemblyDirectory);
            answer = (delegate* unmanaged[Cdecl]<int, int, byte*, void>)NativeLibrary.GetExport(library, "SakashoShimAnswer");
            var setDispatcher = (delegate* unmanaged[Cdecl]<delegate* unmanaged[Cdecl]<byte*, int, byte*, int>, void>)
                NativeLibrary.GetExport(library, "SakashoShimSetDispatcher");
            setDispatcher(&Dispatch);
        }
    }

    /// <summary>The other players the server holds, for the event server's stand-in.</summary>
    public static IReadOnlyList<JsonObject> OtherPlayers => State.OtherPlayers;

    /// <summary>Whether this server gave the game-server linkage token to the player logged in.</summary>
    public static bool IsLinkageToken(string token) => State.IsLinkageToken(token);

    /// <summary>The id of the player logged in (-1 before a login), the holder of those tokens.</summary>
    public static int PlayerId => State.Query("SakashoLoginSettingGetPlayerId");

    [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
    private static int Dispatch(byte* name, int callbackId, byte* json)
    {
        string api = Marshal.PtrToStringUTF8((IntPtr)name);
        string request = Marshal.PtrToStringUTF8((IntPtr)json);
        if (callbackId == 0)
            return State.Query(api);
        bool isSuccess;
        string reply;
        try
        {
            reply = State.Handle(api, request, out isSuccess);
        }
        catch (Exception e)
        {
            // A fault of the server itself is the client's "internal server error".
            isSuccess = false;
            reply = ServerError.Encode(500, 0, e.Message);
        }
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reply + "\0");
        fixed (byte* p = bytes)
        {
            answer(callbackId, isSuccess ? 1 : 0, p);
        }
        return 0;
    }
}
