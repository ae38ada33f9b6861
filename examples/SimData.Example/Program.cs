// Starts SimData on the headless host, as a phone's platform project would, and tells what it shows.
using System;
using HeadlessPlatform;
using SimData;

var host = new HeadlessHost();
host.Start(() => new App());
Console.WriteLine("SimData shows " + host.CurrentPage.GetType().Name);
Console.WriteLine("Database: " + App.SimDataDB.DatabasePath);
