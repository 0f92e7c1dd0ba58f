// Stand-in do backend LorvoTix (não é o servidor real): ver BackendApp.
await LorvoTix.Backend.BackendApp.Build(args).RunAsync();
