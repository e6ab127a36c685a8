// Stands in for the app's API server: starts it on 127.0.0.1 (port from --urls, --port or
// GARVIVIK_API_PORT; data file from --data or GARVIVIK_API_DATA).
GarvivikApi.ApiServer.Build(args).Run();
