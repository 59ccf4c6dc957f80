/*
 * Tests DownloadManager against a local HttpListener that serves seeded random bytes. The first
 * test checks the state events, the saved file, that a second manager built on the same settings
 * still reports the finished download, and that removal resets the state. The second test writes
 * part of the file first and checks that the result is the whole body. The class is itself the
 * IHttpClientFactory, so FileDownloader gets a plain HttpClient. Each test waits, for at most ten
 * seconds, on a TaskCompletionSource that the first state other than Downloading sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using BelviRen.Downloading;
using BelviRen.Network;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;
using Xunit;

namespace BelviRen.Tests.Services
{
	public class DownloadTests : IHttpClientFactory
	{
		public HttpClient CreateHttpClient()
		{
			return new HttpClient();
		}

		[Fact]
		public async Task DownloadReportsItsStatesAndTheListKeepsTheLast()
		{
			var fileSystem = GameFileSystem.Create();
			var settings = new SettingsManager(fileSystem, new FileSystemLock());
			var manager = new DownloadManager(new FileDownloader(fileSystem, this, new DownloadingParams()), new CurrentDownloadsList(settings));
			var states = new List<DownloadState>();
			var done = new TaskCompletionSource<DownloadState>();
			// The handler records every state and ends the wait on the first state that is not
			// Downloading. TrySetResult ignores later calls, so further events cannot throw.
			manager.DownloadStateChanged += args =>
			{
				states.Add(args.State);
				if (args.State != DownloadState.Downloading)
					done.TrySetResult(args.State);
			};
			var body = new byte[100000];
			// A fixed seed makes the 100000 bytes the same on every run, so the file can be
			// compared byte for byte.
			new Random(1).NextBytes(body);
			// FreePort takes a loopback port from the OS and frees it again, so the listener below
			// can bind it.
			var port = BelviRen.Tests.Network.PassThroughFacade.FreePort();
			var task = new DownloadTask(new DownloadId("PO", "7"), "http://127.0.0.1:" + port + "/po/7.png", "$CACHE/PO/7.png");
			Assert.Equal(DownloadState.Unknown, manager.GetDownloadState(task));

			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				// The serving loop is started but not awaited. It handles requests until the
				// listener stops when the using block disposes it.
				var serving = Serve(listener, body);
				manager.StartDownload(task);
				Assert.Equal(DownloadState.Completed, await done.Task.WaitAsync(TimeSpan.FromSeconds(10)));
			}

			Assert.Contains(DownloadState.Downloading, states);
			Assert.Equal(body, File.ReadAllBytes(fileSystem.SubstituteVars(task.Destination)));
			// A new manager with a new CurrentDownloadsList on the same SettingsManager still
			// finds the completed task, so the list must be stored in settings, not only in
			// memory.
			var info = new DownloadManager(new FileDownloader(fileSystem, this, new DownloadingParams()), new CurrentDownloadsList(settings)).GetDownloadInfo(task.Id);
			Assert.Equal(DownloadState.Completed, info.State);
			Assert.Equal(task, info.Task);
			manager.RemoveDownload(task);
			Assert.Equal(DownloadState.Unknown, manager.GetDownloadState(task));
		}

		[Fact]
		public async Task AResumedDownloadThatTheServerSendsWholeEndsWithTheWholeFile()
		{
			var fileSystem = GameFileSystem.Create();
			var manager = new DownloadManager(new FileDownloader(fileSystem, this, new DownloadingParams()), new CurrentDownloadsList(new SettingsManager(fileSystem, new FileSystemLock())));
			var done = new TaskCompletionSource<DownloadState>();
			manager.DownloadStateChanged += args =>
			{
				if (args.State != DownloadState.Downloading)
					done.TrySetResult(args.State);
			};
			var body = new byte[100000];
			new Random(2).NextBytes(body);
			var port = BelviRen.Tests.Network.PassThroughFacade.FreePort();
			var task = new DownloadTask(new DownloadId("PO", "8"), "http://127.0.0.1:" + port + "/po/8.png", "$CACHE/PO/8.png");
			var path = fileSystem.SubstituteVars(task.Destination);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// Writes the first 70000 of the 100000 bytes as a partial file. The server below
			// ignores any range and sends all 100000 bytes, yet the file must end up equal to
			// body, not 170000 bytes long.
			File.WriteAllBytes(path, body[..70000]);

			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				var serving = Serve(listener, body);
				manager.StartDownload(task);
				Assert.Equal(DownloadState.Completed, await done.Task.WaitAsync(TimeSpan.FromSeconds(10)));
			}

			Assert.Equal(body, File.ReadAllBytes(path));
		}

		private static async Task Serve(HttpListener listener, byte[] body)
		{
			while (listener.IsListening)
			{
				var context = await listener.GetContextAsync();
				// The length is set for every method, so a HEAD request learns the size without
				// getting a body.
				context.Response.ContentLength64 = body.Length;
				if (context.Request.HttpMethod == "GET")
					await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
				context.Response.Close();
			}
		}

	}
}
