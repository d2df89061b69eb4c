/*
 * Brings the installed Android client up to the server's client version, either by downloading one
 * whole apk or by downloading a chain of .patch files and applying them one after another to the
 * installed package. OnEnter parses the version XML and the CRC list, picks apk or patch mode and
 * sets the file paths. OnUpdate then polls flags that are set by dialog callbacks, by the
 * background Receive thread and by SaveFile and BindPatch. Each download is appended to a .dat
 * file so it can resume, is copied to its final name once complete, and is checked against the
 * listed CRC before install is offered.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System;
using System.Text;
using HutongGames.PlayMaker;
using MsgPack;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Xml.Serialization;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Root of the XML in crcStr; each fileList entry's name is parsed by the lookups below as
	/// prefix_version_channel.type.
	/// </summary>
	[System.Serializable]
	public class FileListData
    {
        public CRCFile[] fileList;
    }
	[ActionCategory("GameLogic")]
	public class DownApk : FsmStateAction
	{
		[ObjectType(typeof(LoadSourceUI))]
		public FsmObject LoadingUI;
		[RequiredField]
		public FsmString crcStr;
		[RequiredField]
		public FsmString versionStr;
		[RequiredField]
		public FsmString msgStr;
		public FsmEvent downloadFail;
		public FsmEvent equipFail;
		/// <summary>
		/// filename is the partial .dat download that Receive appends to, and saveName is the
		/// finished file; SetApkAddress and SetPatchAddress set both before a download starts.
		/// </summary>
		string filename =Application.persistentDataPath;
		string saveName = Application.persistentDataPath;
		string persistentDataPath = Application.persistentDataPath;
		LoadSourceUI loadUI;
		/// <summary>
		/// Total size reported by the server; currentZise and alreadyZise hold the bytes written so
		/// far and the bytes already on disk when a download begins. They are written on the
		/// download thread and read by OnUpdate for progress.
		/// </summary>
		long filesize;
		string loadAddress;
		HttpWebRequest request = null;
		/// <summary>
		/// These flags pass work between the download thread, the dialog callbacks and OnUpdate,
		/// which acts on each one once and then clears it.
		/// </summary>
		bool end;
		bool success;
		bool startDown;
		bool error;
		bool endpatch;
		bool enough;
		bool loadType = false;//true is download apk,false is download patch
		bool clientChange = false;
		float percent;
		long currentZise = 0;
		/// <summary>
		/// Version currently targeted; in patch mode it starts at the installed version + 1 and
		/// rises by one for each applied patch.
		/// </summary>
		int newclient=0;
		long alreadyZise = 0;

		Thread t = null;
		MessageBox box = null;
		World world;
		int channelId;
		/// <summary>
		/// Number of patches still to fetch.
		/// </summary>
		int patchCount;
		int serverVersion = 0;
		FileListData listData = null;
		List<CRCFile> patchList = null;
		ErrorType errorType;

		public override void OnEnter()
		{
			// InitDown resets fields left from an earlier entry. SetCRCData must run before the
			// version lookups below, which read listData.
			InitDown();
			SetCRCData();
			GameObject worldGameObject = GameObject.FindGameObjectWithTag ("World");
			world = worldGameObject.GetComponent<World> ();
			CheckNet ();
			// A channel ID of 0 falls back to 2017 for the local file names and CRC matching.
			channelId = world.GetChannelID()==0 ? 2017:world.GetChannelID();
			string path = Application.dataPath;
			// For example, installed version code 5 gives 6, the first patch to look for.
			newclient = world.GetVersionCode() + 1;

			XmlDocument doc_version = new XmlDocument ();
			doc_version.XmlResolver = null;
			doc_version.LoadXml (versionStr.Value);
			XmlNode node_version = doc_version.SelectSingleNode("file");
			XmlNode client_node = node_version.SelectSingleNode ("client");
			serverVersion = int.Parse(client_node.InnerText);


			// Application.dataPath is treated as the installed package file; if it is absent, the
			// full apk of the server version is fetched.
			if(!File.Exists(path))
			{
				newclient = serverVersion;
				Debugger.Log("first download!");
				SetApkAddress (newclient);
			}
			else
			{
				// The list is empty unless a patch for exactly newclient exists, so a gap in the
				// patch chain leads to a full apk download.
				patchList = GetPatchCRC(newclient);
				if(patchList.Count > 0)
				{
					//start patch
					uint apkCrc = (uint)MgLib.CRC32_FileCheckSum(path);
					string crc = GetApkCRC(world.GetVersionCode().ToString());
					if (apkCrc.ToString ("X8") != crc) {
						Debugger.Log ("local apk could be modify,local apk crc is {0},server apk crc is {1}", apkCrc.ToString ("X8"), crc);
						newclient = int.Parse(client_node.InnerText);
						SetApkAddress (newclient);
						// While set, OnUpdate does nothing until the dialog closes.
						clientChange = true;
						MessageBox changeBox = MessageBox.Create (MsgBoxBtn.Single);
						changeBox.Text = "客户端被非法修改，请下载完整包";
                    	changeBox.OnUIClosed = new OnUIClose(ChangeBoxClose);
					} else {
						DeleteDownFile ();
						DeleteFile ();
						// Ascending order, so index 0 is the patch applied to the installed
						// package.
						patchList.Sort (new Comparison<CRCFile> (CompareVersion));
						patchCount = patchList.Count;
						Debugger.Log ("newclient is {0}", newclient);
						SetPatchAddress (newclient);
					}
				}
				else
				{
					Debugger.Log("version is too old! download new client!");
					newclient = int.Parse(client_node.InnerText);
					SetApkAddress (newclient);
				}
			}
			// Unregistering first keeps exactly one "stopt" handler, bound to this instance.
			CmdTable.UnRegisterCommand ("stopt");
			CmdTable.RegisterCommand ("stopt", new Command (StopT));
			loadUI = LoadingUI.Value as LoadSourceUI;
			loadUI.SetStateView(true);
		}

		/// <summary>
		/// enough starts true so that OnUpdate is not blocked until a space check fails.
		/// </summary>
		void InitDown(){
			filesize = 0;
			loadAddress = string.Empty;
			request = null;
			end = false;
			success = false;
			startDown = false;
			error = false;
			endpatch = false;
			percent = 0;
			currentZise = 0;
			newclient = 0;
			serverVersion = 0;
			alreadyZise = 0;
			t = null;
			box = null;
			world = null;
			loadType = false;
			channelId = 0;
			listData = null;
			patchCount = 0;
			patchList = null;
			enough = true;
		}

		/// <summary>
		/// Orders by the number after the first '_'; for example, a name like x_7_2017.patch gives
		/// 7.
		/// </summary>
		int CompareVersion(CRCFile c1,CRCFile c2){
			int v1 = int.Parse (c1.name.Split (new string[]{ "_" }, StringSplitOptions.None) [1]);
			int v2 = int.Parse(c2.name.Split (new string[]{ "_" }, StringSplitOptions.None) [1]);
			if (v1 == v2) {
				return 0;
			} else if (v1 > v2) {
				return 1;
			} else {
				return -1;
			}
		}

		/// <summary>
		/// Targets the patch that produces version ver. If the apk for ver already exists locally,
		/// it moves on recursively toward serverVersion; for example, ver 6 with server 8 and a
		/// local version 6 apk moves to 7. At serverVersion with the apk present, it sets end so
		/// OnUpdate offers the install without downloading.
		/// </summary>
		void SetPatchAddress(int ver)
		{
			loadType = false;
			filename = string.Format ("{0}/zhuluzhongyuan_{1}_{2}.dat", persistentDataPath, ver, channelId);
			saveName = string.Format ("{0}/zhuluzhongyuan_{1}_{2}.patch", persistentDataPath, ver, channelId);
			loadAddress = string.Format ("{0}/{1}/zhuluzhongyuan_{2}.patch", Config.apk,ver,world.GetChannelID());
			if(File.Exists(string.Format ("{0}/zhuluzhongyuan_{1}_{2}.apk", persistentDataPath, ver, channelId)))
			{
				if (serverVersion > ver) {
					SetPatchAddress (ver + 1);
				} else {
					currentZise = filesize = FileLength (saveName);
					startDown = false;
					end = true;
				}
			}
		}

		/// <summary>
		/// If the finished apk already exists, this shows the install dialog and finishes the
		/// action without downloading.
		/// </summary>
		void SetApkAddress(int ver)
		{
			loadType = true;
			filename = string.Format ("{0}/zhuluzhongyuan_{1}_{2}.dat", persistentDataPath, ver, channelId);
			saveName = string.Format ("{0}/zhuluzhongyuan_{1}_{2}.apk", persistentDataPath, ver, channelId);
			loadAddress = string.Format("{0}/{1}/zhuluzhongyuan_{2}.apk",Config.apk,ver,world.GetChannelID());
			if (File.Exists (saveName)) {
				MessageBox box = MessageBox.Create (MsgBoxBtn.Single);
				box.Text = "点击确定后,开始准备安装文件,请耐心等待！";
				box.OnUIClosed += GotoInstallApk;
				Finish();
			}


		}

		/// <summary>
		/// DTDs are ignored and no resolver is set, so the list cannot pull in external references
		/// while it is deserialized.
		/// </summary>
		void SetCRCData(){
			XmlSerializer serl = new XmlSerializer (typeof(FileListData));
			byte[] crcByte = Encoding.UTF8.GetBytes (crcStr.Value);
			MemoryStream stream = new MemoryStream (crcByte);
			XmlReaderSettings settings = new XmlReaderSettings ();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			listData = (FileListData)serl.Deserialize (XmlReader.Create (stream, settings)) as FileListData;
		}

		/// <summary>
		/// Returns the CRC of the apk entry whose version string equals versionCode and whose
		/// channel equals channelId, or an empty string if none matches. Every name needs a '.' and
		/// two '_' separators, or the indexing throws.
		/// </summary>
		string GetApkCRC(string versionCode){
			string name = string.Empty;
			string type = string.Empty;
			string channel = string.Empty;
			string version = string.Empty;
			foreach (CRCFile file in listData.fileList) {
				string[] filenames = file.name.Split (new string[]{ "." }, StringSplitOptions.None);
				name = filenames [0];
				type = filenames [1];
				string[] names = name.Split (new string[]{ "_" }, StringSplitOptions.None);
				version = names [1];
				channel = names [2];
				if (type == "apk" && version==versionCode && channel == channelId.ToString()) {
						return file.crc;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Collects this channel's patches with version ≥ versionCode. The exact-version test that
		/// decides whether to keep them does not check the channel.
		/// </summary>
		List<CRCFile> GetPatchCRC(int versionCode){
			string name = string.Empty;
			string type = string.Empty;
			string channel = string.Empty;
			int version = 0;
			bool isPlanB = false;
			List<CRCFile> ret = new List<CRCFile> ();
			foreach (CRCFile file in listData.fileList) {
				string[] filenames = file.name.Split (new string[]{ "." }, StringSplitOptions.None);
				name = filenames [0];
				type = filenames [1];
				string[] names = name.Split (new string[]{ "_" }, StringSplitOptions.None);
				version = int.Parse(names [1]);
				channel = names [2];
				if (version == versionCode && type == "patch") {
					isPlanB = true;
				}
				if (type == "patch" && version >= versionCode && channel == channelId.ToString()) {
					ret.Add (file);
				}
			}
			if (!isPlanB) {
				ret.Clear ();
			}
			return ret;
		}


		void GotoInstallApk(UIBase ui)
		{
			InstallApk();
		}

		/// <summary>
		/// Looks up World again and hands it saveName, which by now names the finished apk.
		/// </summary>
		void InstallApk()
		{
			GameObject worldGameObject = GameObject.FindGameObjectWithTag ("World");
			world = worldGameObject.GetComponent<World> ();
			world.InStallApk(saveName);
		}

		void DeleteDownFile()
		{
			var info = new DirectoryInfo(persistentDataPath);
			FileInfo[] files = info.GetFiles("*.apk");
			foreach (FileInfo file in files)
			{
				File.Delete(file.FullName);
			}
			files = info.GetFiles("*.patch");
			foreach (FileInfo file in files)
			{
				File.Delete(file.FullName);
			}
			Debugger.Log("delete apk or patch");
		}

		/// <summary>
		/// Applies patch index. The source is the installed package for index 0, or otherwise the
		/// apk produced by the previous patch. n is the downloaded .patch, and the output is the
		/// apk for version b. A return of 0 from ApkPatch is success; the CRC check follows. If the
		/// source file is missing, no flag is set.
		/// </summary>
		void BindPatch(int index)
		{
			string s = string.Empty;
			int a = 0;
			int b = 0;
			if (index == 0) {
				s = Application.dataPath;
			} else {
				a = int.Parse (patchList[index-1].name.Split (new string[]{ "_" }, StringSplitOptions.None) [1]);
				s = string.Format ("{0}/zhuluzhongyuan_{1}_{2}.apk", persistentDataPath, a, channelId);
			}
			string n = saveName;
			b = int.Parse (patchList[index].name.Split (new string[]{ "_" }, StringSplitOptions.None) [1]);
			saveName = string.Format ("{0}/zhuluzhongyuan_{1}_{2}.apk", persistentDataPath, b, channelId);
			if (File.Exists (s))
			{
				try
				{
					int ret = MgLib.ApkPatch (s, saveName, n);
					if (ret == 0)
					{
						uint crc = (uint)MgLib.CRC32_FileCheckSum (saveName);
						string c = GetApkCRC (b.ToString ());
						if (crc.ToString ("X8") != c) {
							Debugger.Log ("savefile crc is {0},configcrc is {1}",crc.ToString("X8"),c);
							error = true;
							errorType = ErrorType.Bind;
						} else {
							endpatch = true;
							// Reaching the server version ends the chain; otherwise endpatch makes
							// OnUpdate fetch the next patch.
							if (b == serverVersion) {
								endpatch = false;
								end = true;
							}
						}
					}
					else
					{
						Debugger.Log("patch error");
						error = true;
						errorType = ErrorType.Patch;
					}
				}catch( Exception e)
				{
					Debugger.LogError (e.Message);
					error = true;
					errorType = ErrorType.Sys;
				}
			}
		}

		/// <summary>
		/// On Wi-Fi the download starts at once; otherwise it starts only after the dialog is
		/// closed with Ok.
		/// </summary>
		void CheckNet()
		{
			if (world.IsWIFIOpen ()) {
				success = true;
				startDown = true;
			} else {
				box = MessageBox.Create(MsgBoxBtn.Single);
				box.OnUIClosed += CloseMessageBox;
				box.Text = "有新的版本更新，你没有打开WIFI环境，是否要继续游戏";
			}
		}

		void CloseMessageBox(UIBase ui)
		{
			if (box.status == MsgBoxClick.Ok) {
				success = true;
				startDown = true;
			}
		}

		/// <summary>
		/// Console command handler: setting end stops the receive loop, and any exception, such as
		/// when no thread exists, is only logged.
		/// </summary>
		void StopT(params string[] ss)
		{
			try
			{
				end = true;
				t.Abort();
				Debugger.Log ("abort");
			}catch(Exception e)
			{
				Debugger.LogError (e.Message);
			}
		}

		/// <summary>
		/// The first request is used only for ContentLength. If the .dat already holds that many
		/// bytes, SaveFile runs directly. Free space is checked only for the remaining bytes; for
		/// example, a 30 MB file with 10 MB already on disk needs more than 20 MB free.
		/// </summary>
		void StartDownApk()
		{
			Debugger.Log("patch count is {0}",patchCount);
			request = (HttpWebRequest)WebRequest.Create(loadAddress);
			filesize = request.GetResponse().ContentLength;
			request.Abort();
			alreadyZise = FileLength(filename);
			Debugger.Log ("alreadyZise is {0},filesize is {1}", alreadyZise, filesize.ToString ());
			long maxsize = filesize - alreadyZise;
			if (alreadyZise == filesize) {
				Debugger.Log ("already load");
				SaveFile ();
				return;
			}

			if (!IsfreeSize (maxsize)) {
				enough = false;
				return ;
			}

			t = new Thread(new ThreadStart(Receive));
			t.Start();
		}

		/// <summary>
		/// Runs on the worker thread. It requests the byte range from currentZise to filesize and
		/// appends 10240-byte chunks until a read returns 0 or end is set.
		/// </summary>
		void Receive() 
		{
			Debugger.Log ("enter receive");
			using (FileStream writer = new FileStream (filename, FileMode.Append)) {
				currentZise = alreadyZise;
				Stream reader = null;
				byte[] buff = new byte[10240];
				int length = 1;
				request = (HttpWebRequest)WebRequest.Create (loadAddress);
				request.AddRange ((int)currentZise, (int)filesize);
				try {
					while (length > 0 && !end) {
						reader = request.GetResponse ().GetResponseStream ();
						length = reader.Read (buff, 0, 10240);
						writer.Write (buff, 0, length);
						writer.Flush ();
						currentZise += length;

						Thread.Sleep (1);
					}
				} catch (ThreadAbortException) {
					// Rethrown so that an abort from StopT is not reported as a network error.
					throw;
				} catch (Exception e) {
					Debugger.LogError (e.Message);
					errorType = ErrorType.Net;
					error = true;
					return;
				} finally {
					if (reader != null) {
						reader.Close ();
					}
					request.Abort ();
				}
			}
			// A loop stopped early through end leaves the size short and is reported as a Size
			// error.
			if (currentZise == filesize) {
				SaveFile ();
			} else {
				Debugger.LogError ("file size not equal");
				error = true;
				errorType = ErrorType.Size;
			}

		}

		bool IsfreeSize(long maxsize)
		{
			GameObject worldGameObject = GameObject.FindGameObjectWithTag ("World");
			World	world = worldGameObject.GetComponent<World> ();
			long size = world.GetSDCardFreeSize();
			Debugger.Log ("size is {0}", size);
			// Strictly greater: free space equal to the remaining bytes fails.
			if (size > maxsize) {
				return true;
			} else {
				MessageBox overSpace = MessageBox.Create (MsgBoxBtn.Single);
				overSpace.Text = string.Format ("sd卡存储空间不足,导致游戏不能正常运行！");
				overSpace.OnUIClosed = new OnUIClose(ShowSizeBoxClose);
				return false;
			}
		}

		/// <summary>
		/// Promotes the completed .dat to saveName and removes the .dat. Apks are then checked
		/// against the newclient CRC, and patches are applied.
		/// </summary>
		void SaveFile()
		{
			if (!File.Exists (filename)) {
				Debugger.Log ("file name isn't exists error");
				errorType = ErrorType.Net;
				error = true;
				return;
			}
			if (File.Exists (saveName)) {
				Debugger.Log ("delete savename is {0}", saveName);
				File.Delete (saveName);
			}
			File.Copy (filename, saveName);
			DeleteFile ();
			if (loadType) {
				uint crc = (uint)MgLib.CRC32_FileCheckSum (saveName);
				if (crc.ToString ("X8") != GetApkCRC (newclient.ToString ())) {
					Debugger.Log ("local file crc is {0},getapk crc is {1}", crc.ToString (), GetApkCRC (newclient.ToString ()));
					errorType = ErrorType.Apk;
					File.Delete (saveName);
					error = true;
				} else {
					end = true;
				}
			} else {
				// For example, with 3 patches, patchCount is 2, 1 and 0 at the three calls, giving
				// indexes 0, 1 and 2.
				int index = patchList.Count-1 - patchCount;
				BindPatch (index);
			}
		}

		void DeleteFile(){
			if (File.Exists (filename)) {
				File.Delete (filename);
				Debugger.Log ("delete rubish file");
			}
		}

		/// <summary>
		/// The checks run in order. A space failure freezes the action, an error is reported once,
		/// and an open dialog or unconfirmed network choice makes it wait. After that, the first
		/// download starts, the next patch follows, the install is offered, and progress is
		/// updated.
		/// </summary>
		public override void OnUpdate()
		{
			if (!enough) {
				return;
			}
			if (error) {
				error = false;
				SetError(errorType);
				return ;
			}
			if (clientChange) {
				return;
			}
			if (!success)
				return;
			if (startDown)
			{
				startDown = false;
				// In patch mode the first patch is counted here, so patchCount holds the patches
				// left after the current one.
				patchCount = loadType ? patchCount : patchCount -= 1;
				StartDownApk();
			}

			if(endpatch && patchCount > 0)
			{
				currentZise = 0;
				percent = 0;
				endpatch = false;
				// newclient is advanced before the call, so it names the version that the next
				// patch produces.
				SetPatchAddress(newclient+=1);
				patchCount--; 
				StartDownApk();
			}

			if (end)
			{
				end = false;

				MessageBox box = MessageBox.Create (MsgBoxBtn.Single);
				box.Text = "点击确定后,开始准备安装文件,请耐心等待！";
				box.OnUIClosed += GotoInstallApk;
			}

			if (percent >= 1)
				return;
			
			// For example, 5 MB of 20 MB gives 0.25 and the text 5120/20480KB; updates stop once
			// the value reaches 1.
			percent = (float)currentZise/(float)filesize;
			loadUI.SetPercentApk(percent);
			loadUI.SetText(string.Format("当前下载资源大小：{0}/{1}KB",currentZise/1024,filesize/1024));

		}

		long FileLength(string name)
		{
			// A missing file counts as 0 bytes, so a fresh download starts at offset 0.
			if (!File.Exists (name))
				return 0;
			FileInfo info = new FileInfo(name);
			return info.Length;
		}

		void ShowSizeBoxClose(UIBase ui)
		{
			Fsm.Event(equipFail);
		}

		void ChangeBoxClose(UIBase ui){
			clientChange = false;
		}

		/// <summary>
		/// Net leaves msgStr unchanged, but downloadFail is sent for every type.
		/// </summary>
		void SetError(ErrorType type)
		{
			switch (type) {
			case ErrorType.Apk:
				msgStr.Value = "客户端文件下载失败，请重新下载";
				break;
			case ErrorType.Bind:
				msgStr.Value = "合并版本失败，请重新下载";
				break;
			case ErrorType.Net:
				break;
			case ErrorType.Patch:
				msgStr.Value = "补丁下载失败，请重新下载";
				break;
			case ErrorType.Size:
				msgStr.Value = "下载的客户端或者补丁版本不一致，请重新下载";
				break;
			case ErrorType.Sys:
				msgStr.Value = "系统错误，请重新下载";
				break;
			}
			Fsm.Event (downloadFail);
		}
	}
}
