/*
 * Saves, loads, checks and deletes one XML save file in an XNA storage container, on a dedicated
 * worker thread. The constructor starts that thread, which calls update in a loop. update is a
 * state machine: it first waits, then shows the storage device selector, and then sits in WAIT.
 * From WAIT it turns pending request flags into one action. Each action starts an asynchronous
 * container open and parks in a WAIT_* mode until its callback sets WAIT again. The game side sets
 * the request flags, applies loaded data through setPlayerSaveData, and records removed map chips
 * through deleteMapChip. All of these share m_sSaveLoadData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;

namespace aVoxelAct
{
    #region Using Directives
    using System.IO;
    using System.Xml.Serialization;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using Microsoft.Xna.Framework.Storage;
    #endregion

    /// <summary>
    /// Data that can be stored between sessions
    /// </summary>
    [Serializable]
    public struct stcSaveLoadData
    {
	    /* save wariable */
        public int m_s32Version;
	    public Vector3 m_cPos;
	    public int m_s32Score;
	    public int m_s32Coins;
	    public int m_s32Keys;
	    public int m_s32Tags;
	    public int m_s32Men;
	    public uint m_eSkill;
	    public int m_s32GameHour;
	    public int m_s32GameMinute;
	    public float m_f32GameSec;
	    public int m_s32ClearCnt;
	    /// <summary>
	    /// Parallel to m_eMapChip_BlockType_list: entry i of both lists together identifies one map
	    /// chip recorded by deleteMapChip, so the two lists must keep the same length and order.
	    /// </summary>
	    public List<Vector3> m_cMapChip_Pos_list;
	    public List<clsBlockInfo.enmBlockType> m_eMapChip_BlockType_list;
	    public bool m_bOptionCameraMode;
	    public bool m_bMirrorMode;
	    public bool m_bTpsMode;
        public cyviLix.clskSys.enmLanguage m_eLanguage;
    }

    public class clsStorage : cyviLix.clskLikeTask
    {
	    /* save wariable */
	    public const string m_ocContainerName = "aVoxelAction";
	    public const string m_ocFileName = "aVoxelAction.sav";
	    /// <summary>
	    /// Written into m_s32Version by every save.
	    /// </summary>
	    public const int m_os32Version = 1;

	    /* Singleton */
	    private static clsStorage tSingletonInstance;

	    /* local wariable */
	    private clsStorage.enmMode m_eMode = enmMode.MD___NONE;
	    private StorageDevice m_rcdevice;
	    /// <summary>
	    /// Seconds accumulated while in NONE; device selection begins only once this reaches 1.
	    /// </summary>
	    private Single m_f32StartUpWait = 0;

	    /// <summary>
	    /// Known only after an exist or load callback has run; deleteFile skips storage entirely
	    /// while it is false.
	    /// </summary>
	    private Boolean m_bExistFile;
	    /// <summary>
	    /// Starts true and stays so until an exist or load callback finishes or the stop path runs.
	    /// isRequest counts it, so the worker never sleeps before then.
	    /// </summary>
	    private Boolean m_bBoot = true;

	    /// <summary>
	    /// Set only by a successful load; setPlayerSaveData asserts on it.
	    /// </summary>
	    private bool m_bLoaded;

	    private stcSaveLoadData m_sSaveLoadData = default(stcSaveLoadData);
	    /// <summary>
	    /// Set by reqExist, reqLoad, reqSave and reqDelete, and consumed one per pass through WAIT
	    /// in update.
	    /// </summary>
	    private bool m_bReqExist;
	    private bool m_bReqLoad;
	    private bool m_bReqSave;
	    private bool m_bReqDelete;

	    /* local enum */
	    private enum enmMode
	    {
		    MD___NONE,
		    MD___WAIT,
		    MD___WAIT_EXIST,
		    MD___WAIT_LOAD,
		    MD___WAIT_SAVE,
		    MD___WAIT_DELETE,
		    MD___EXIST,
		    MD___LOAD,
		    MD___SAVE,
		    MD___DELETE,
	    }

        /* local attribute */
        private IAsyncResult m_iCurAsyncResult;

        #region Thread
        private Thread m_cNewThread;
        /// <summary>
        /// Written by Abort, Join and update and read by the worker loop, hence volatile.
        /// </summary>
        private volatile bool m_bShouldStop;

        public bool bShouldStop
        {
            get { return m_bShouldStop; }
        }

        #endregion

	    /// <summary>
	    /// constructor
	    /// </summary>
	    public clsStorage()
	    {
		    // Each construction overwrites the instance RS returns.
		    tSingletonInstance = this;

		    m_sSaveLoadData.m_cMapChip_Pos_list = new List<Vector3>();
		    m_sSaveLoadData.m_eMapChip_BlockType_list = new List<clsBlockInfo.enmBlockType>();

            #region Thread
            // The worker starts at once, so update begins running before the constructor returns.
            m_cNewThread = new Thread(updateThread);
            m_cNewThread.Name = "clsStorage";
            m_cNewThread.Start();
            #endregion
	    }

        #region stop
        /// <summary>
        /// Both stop paths clear boot and drop to NONE. Abort ends the worker with Thread.Abort,
        /// while Join waits until the loop next reads m_bShouldStop, which can take up to the
        /// one-second sleep.
        /// </summary>
        public void Abort()
        {
            m_bBoot = false;
            m_bShouldStop = true;
            m_eMode = enmMode.MD___NONE;
            m_cNewThread.Abort();
        }

        public void Join()
        {
            m_bBoot = false;
            m_bShouldStop = true;
            m_eMode = enmMode.MD___NONE;
            m_cNewThread.Join();
        }
        #endregion

	    public void reinit()
	    {
		    m_bReqLoad = m_bReqSave = m_bReqExist = m_bReqDelete = m_bLoaded = false;

		    // Before device selection finishes the mode stays NONE. Any later mode, including a
		    // pending WAIT_* one, returns to WAIT.
		    if (m_eMode != enmMode.MD___NONE)
		    {
			    m_eMode = enmMode.MD___WAIT;
		    }

		    m_sSaveLoadData.m_cMapChip_Pos_list.Clear();
		    m_sSaveLoadData.m_eMapChip_BlockType_list.Clear();
	    }

	    public void setPlayerSaveData()
	    {
		    // Copies the loaded snapshot into the player, the game and sequence managers and the
		    // language setting. It then removes the recorded map chips from the portals.
		    cyviLix.clskMisc.SUPER_ASSERT(m_bLoaded, 1696827204u, "... not loaded");

		    clsPlayer rcPlayer = clsPlayer.RS();

		    rcPlayer.sPos = m_sSaveLoadData.m_cPos;
		    rcPlayer.s32Score = m_sSaveLoadData.m_s32Score;
		    rcPlayer.s32Coins_nonSe = m_sSaveLoadData.m_s32Coins;
		    rcPlayer.s32Keys = m_sSaveLoadData.m_s32Keys;
		    rcPlayer.s32Tags = m_sSaveLoadData.m_s32Tags;
		    rcPlayer.s32Men = m_sSaveLoadData.m_s32Men;
		    rcPlayer.setSkill(m_sSaveLoadData.m_eSkill);

		    clsGameMgr rcGameMgr = clsGameMgr.RS();

		    rcGameMgr.s32GameHour = m_sSaveLoadData.m_s32GameHour;
		    rcGameMgr.s32GameMinute = m_sSaveLoadData.m_s32GameMinute;
		    rcGameMgr.f32GameSec = m_sSaveLoadData.m_f32GameSec;

		    clsSeqMgr rcSeqMgr = clsSeqMgr.RS();

		    rcSeqMgr.s32ClearCnt = m_sSaveLoadData.m_s32ClearCnt;
		    rcSeqMgr.bMirrorMode = m_sSaveLoadData.m_bMirrorMode;
		    rcSeqMgr.bTpsMode = m_sSaveLoadData.m_bTpsMode;

            cyviLix.clskSys.RS().eLanguage = m_sSaveLoadData.m_eLanguage;

		    /* portalに登録されているMapChipをクリア */
            clsWorldEditorMgr rcEditorMgr = clsWorldEditorMgr.RS();
		    // A chip counts as recorded when both its position and block type match the same index
		    // of the two saved lists. It is then removed from the first portal whose chip list
		    // holds it.
		    foreach (clsMapChip rcMapChip in rcEditorMgr.cMapChip_list)
		    {
			    Int32 index = 0;
                clsBlockInfo.enmBlockType eBlockType_tmp = rcMapChip.m_orcBlockInfo.m_oeBlockType;
                foreach (Vector3 sPos_tmp in m_sSaveLoadData.m_cMapChip_Pos_list)
			    {
				    if ((rcMapChip.m_sPos == sPos_tmp) 
					    && (eBlockType_tmp == m_sSaveLoadData.m_eMapChip_BlockType_list[index]))
				    {
				        bool bRemoved = false;
				        foreach (clsPortal rcPortal in rcEditorMgr.cPortal_list)
				        {
				            foreach (clsMapChip rcMapChip_List in rcPortal.m_cMapChips_list)
				            {
				                if (rcMapChip == rcMapChip_List)
				                {
				                    // break follows the removal at once, so that list's enumerator
				                    // is never advanced after the change.
				                    rcPortal.m_cMapChips_list.Remove(rcMapChip_List);
				                    bRemoved = true;
				                    break;
				                }
				            }
				            if (bRemoved)
				            {
				                break;
				            }
				        }
				    }
				    index++;
			    }
		    }
	    }

	    public void deleteMapChip(clsMapChip rcMapChip)
	    {
		    Int32 index = 0;
		    clsBlockInfo.enmBlockType eBlockType_tmp = rcMapChip.m_orcBlockInfo.m_oeBlockType;
		    // A chip already in the lists with the same position and type triggers the assert and
		    // is not added again.
		    foreach (Vector3 sPos_tmp in m_sSaveLoadData.m_cMapChip_Pos_list)
		    {
			    if ((rcMapChip.m_sPos == sPos_tmp) 
				    && (eBlockType_tmp == m_sSaveLoadData.m_eMapChip_BlockType_list[index]))
			    {
				    cyviLix.clskMisc.SUPER_ASSERT(false, 1770340645u, "... MapChip already");
				    return;
			    }
			    index++;
		    }

		    /* 消すファイルのリストに登録 */
		    m_sSaveLoadData.m_cMapChip_Pos_list.Add(rcMapChip.m_sPos);
		    m_sSaveLoadData.m_eMapChip_BlockType_list.Add(eBlockType_tmp);
	    }

	    public Boolean isRequest()
	    {
		    // Uses the non-short-circuit | on bools; the result is true while any request is
		    // pending or boot is still unfinished.
		    return m_bReqLoad | m_bReqSave | m_bReqExist | m_bReqDelete | m_bBoot;
	    }

	    public void reqExist()
	    {
		    m_bReqExist = true;
	    }

	    private void CallbackMethod_exist(IAsyncResult result)
	    {
		    // Runs when the container open completes, possibly on another thread. Returning the
		    // mode to WAIT lets update dispatch the next request.
		    m_eMode = enmMode.MD___WAIT;
		    StorageContainer container = m_rcdevice.EndOpenContainer(result);
		    m_bExistFile = false;
		    if (container.FileExists(m_ocFileName))
		    {
			    m_bExistFile = true;
		    }
		    container.Dispose();
		    m_bBoot = false;
	    }

	    public void existFile()
	    {
		    m_eMode = enmMode.MD___WAIT_EXIST;
		    m_rcdevice.BeginOpenContainer(m_ocContainerName, CallbackMethod_exist, null);
	    }

	    public void reqSave()
	    {
		    m_bReqSave = true;
	    }

	    private void CallbackMethod_save(IAsyncResult result)
	    {
		    m_eMode = enmMode.MD___WAIT;

		    StorageContainer container = m_rcdevice.EndOpenContainer(result);

		    // The old file is deleted first, so CreateFile starts from an empty file.
		    if (container.FileExists(m_ocFileName))
		    {
			    container.DeleteFile(m_ocFileName);
		    }

		    Stream stream = container.CreateFile(m_ocFileName);

		    XmlSerializer serializer = new XmlSerializer(typeof(stcSaveLoadData));
		    serializer.Serialize(stream, m_sSaveLoadData);
		    stream.Close();

		    // Dispose the container, to commit changes.
		    container.Dispose();
	    }

	    private void saveFile()
	    {
		    // The snapshot is taken here on the worker thread before the open. CallbackMethod_save
		    // serializes whatever m_sSaveLoadData holds when it runs.
		    m_eMode = enmMode.MD___WAIT_SAVE;

		    clsPlayer rcPlayer = clsPlayer.RS();

		    m_sSaveLoadData.m_s32Version = m_os32Version;

            // The saved position is the checkpoint position, which setPlayerSaveData later writes
            // into sPos.
            m_sSaveLoadData.m_cPos = rcPlayer.sPos_checkPoint_0;

		    m_sSaveLoadData.m_s32Score = rcPlayer.s32Score;
		    m_sSaveLoadData.m_s32Coins = rcPlayer.s32Coins;
		    m_sSaveLoadData.m_s32Keys = rcPlayer.s32Keys;
		    m_sSaveLoadData.m_s32Tags = rcPlayer.s32Tags;
		    m_sSaveLoadData.m_s32Men = rcPlayer.s32Men;

		    m_sSaveLoadData.m_eSkill = rcPlayer.getSkill();

		    clsGameMgr rcGameMgr = clsGameMgr.RS();

		    m_sSaveLoadData.m_s32GameHour = rcGameMgr.s32GameHour;
		    m_sSaveLoadData.m_s32GameMinute = rcGameMgr.s32GameMinute;
		    m_sSaveLoadData.m_f32GameSec = rcGameMgr.f32GameSec;

		    clsSeqMgr rcSeqMgr = clsSeqMgr.RS();

		    m_sSaveLoadData.m_s32ClearCnt = rcSeqMgr.s32ClearCnt;
		    m_sSaveLoadData.m_bOptionCameraMode = rcSeqMgr.bOptionCameraMode;
		    m_sSaveLoadData.m_bMirrorMode = rcSeqMgr.bMirrorMode;
		    m_sSaveLoadData.m_bTpsMode = rcSeqMgr.bTpsMode;

            m_sSaveLoadData.m_eLanguage = cyviLix.clskSys.RS().eLanguage;

		    /* save Container Open */
		    m_rcdevice.BeginOpenContainer(m_ocContainerName, CallbackMethod_save, null);
	    }

	    public void reqLoad()
	    {
		    m_bReqLoad = true;
	    }

	    private void CallbackMethod_load(IAsyncResult result)
	    {
		    m_eMode = enmMode.MD___WAIT;

		    /* save Container open終わり */
		    StorageContainer container = m_rcdevice.EndOpenContainer(result);

		    // Assumed present until the checks below fail. A missing file clears boot and the flag
		    // but leaves m_bLoaded unchanged.
		    m_bExistFile = true;
		    if (!container.FileExists(m_ocFileName))
		    {
			    container.Dispose();
			    m_bBoot = false;
			    m_bExistFile = false;

			    return;
		    }

		    // Read the data from the file.
		    Stream stream = container.OpenFile(m_ocFileName, FileMode.Open);
		    XmlSerializer serializer = new XmlSerializer(typeof(stcSaveLoadData));
		    try
		    {
			    // If deserialization throws, m_sSaveLoadData keeps its previous contents and
			    // m_bLoaded stays as it was.
			    m_sSaveLoadData = (stcSaveLoadData)serializer.Deserialize(stream);
		    }
		    catch (InvalidOperationException)
		    {
			    /* A broken file counts as none */
			    m_bBoot = false;
			    m_bExistFile = false;

			    return;
		    }
		    finally
		    {
			    // finally also runs on the catch's return, so the stream closes and the container
			    // is disposed on every path once the file is opened.
			    stream.Close();
			    // Dispose the container, to commit changes.
			    container.Dispose();
		    }

		    /* その他ローディング処理 */
		    clsSeqMgr rcSeqMgr = clsSeqMgr.RS();
		    // Only these settings are applied at load time; the rest waits for setPlayerSaveData.
		    rcSeqMgr.s32ClearCnt = m_sSaveLoadData.m_s32ClearCnt;
		    rcSeqMgr.bOptionCameraMode = m_sSaveLoadData.m_bOptionCameraMode;
            cyviLix.clskSys.RS().eLanguage = m_sSaveLoadData.m_eLanguage;

		    m_bBoot = false;
		    m_bLoaded = true;
	    }

	    private void loadFile()
	    {
		    m_eMode = enmMode.MD___WAIT_LOAD;
		    m_rcdevice.BeginOpenContainer(m_ocContainerName, CallbackMethod_load, null);
	    }

	    public void reqDelete()
	    {
		    m_bReqDelete = true;
	    }

	    private void CallbackMethod_delete(IAsyncResult result)
	    {
		    m_eMode = enmMode.MD___WAIT;
		    StorageContainer container = m_rcdevice.EndOpenContainer(result);

		    if (container.FileExists(m_ocFileName))
		    {
			    container.DeleteFile(m_ocFileName);
		    }

		    // Dispose the container, to commit changes.
		    container.Dispose();
	    }

	    private void deleteFile()
	    {
		    // With no file known, the delete finishes at once, without opening the container.
		    if (!m_bExistFile)
		    {
			    m_eMode = enmMode.MD___WAIT;
			    return;
		    }

		    m_eMode = enmMode.MD___WAIT_DELETE;
		    m_rcdevice.BeginOpenContainer(m_ocContainerName, CallbackMethod_delete, null);
	    }

        private void updateThread()
        {
            // Pins the worker to hardware thread index 3.
            System.Threading.Thread.CurrentThread.SetProcessorAffinity(new int[] { 3 });
            while (!m_bShouldStop)
            {
                update();
                // Sleeps only when idle in WAIT with nothing pending. During NONE, the WAIT_*
                // modes and boot, the loop calls update again at once.
                if ((!isRequest())
                    && (m_eMode == enmMode.MD___WAIT))
                {
                    Thread.Sleep(1000);
                }
            }
        }

	    public void update()
	    {
		    switch (m_eMode)
		    {
			    case enmMode.MD___NONE:
				    // m_rcSys comes from the base type; its elapsed seconds are summed until one
				    // second has passed.
				    m_f32StartUpWait += m_rcSys.f32ElapsedSec_update;
				    if (m_f32StartUpWait < 1f)
				    {
					    return;	/* 最低1秒は無条件で待ちを設ける */
				    }

				    if (!Guide.IsVisible)
				    {
                        // The selector is started once and its async result kept, and later passes
                        // only poll it. Nothing starts while the Guide is visible.
                        if(m_iCurAsyncResult == null)
                        {
                            /* デバイス選択画面Open */
				            m_iCurAsyncResult = StorageDevice.BeginShowSelector(null, null);
                        }

                        if((m_iCurAsyncResult != null)
                            && m_iCurAsyncResult.IsCompleted)
                        {
				            /* デバイス選択処理 */
				            m_rcdevice = StorageDevice.EndShowSelector(m_iCurAsyncResult);
				            m_eMode = enmMode.MD___WAIT;
                        }
				    }
				    break;

			    case enmMode.MD___WAIT:
				    // Only one request is taken per pass, in the fixed order exist, load, save,
				    // delete. For example, with load and save both pending, load runs first and
				    // save on a later WAIT pass.
				    if (m_bReqExist)
				    {
					    m_eMode = enmMode.MD___EXIST;
					    m_bReqExist = false;
				    }
				    else if (m_bReqLoad)
				    {
					    m_eMode = enmMode.MD___LOAD;
					    m_bReqLoad = false;
				    }
				    else if (m_bReqSave)
				    {
					    m_eMode = enmMode.MD___SAVE;
					    m_bReqSave = false;
				    }
				    else if (m_bReqDelete)
				    {
					    m_eMode = enmMode.MD___DELETE;
					    m_bReqDelete = false;
				    }
				    break;

			    case enmMode.MD___EXIST:
				    existFile();
				    break;

			    case enmMode.MD___LOAD:
				    loadFile();
				    break;

			    case enmMode.MD___SAVE:
				    saveFile();
				    break;

			    case enmMode.MD___DELETE:
				    deleteFile();
				    break;
		    }

		    /* 検出に失敗していたらfinish */
		    if (m_eMode != enmMode.MD___NONE)
		    {
			    // Once past selection, a null or disconnected device stops the worker for good:
			    // the loop exits and later requests are never served.
			    if ((m_rcdevice == null)
				    || m_rcdevice.IsConnected == false)
			    {
				    m_bBoot = false;
                    m_bShouldStop = true;
				    m_eMode = enmMode.MD___NONE;
			    }
		    }
	    }

	    public static clsStorage RS()
	    {
		    // Asserts that a constructor has run and returns the last constructed instance.
		    cyviLix.clskMisc.SUPER_ASSERT(tSingletonInstance != null, 2014463809u, "... not exsit Singleton");
		    return tSingletonInstance;
	    }

	    /* ↓↓↓ attribute ↓↓↓ */
	    public Boolean bBoot
	    {
		    get { return m_bBoot; }
	    }

	    public Boolean bExistFile
	    {
		    get { return m_bExistFile; }
	    }

	    public Boolean bLoaded
	    {
		    get { return m_bLoaded; }
		    set { m_bLoaded = value; }
	    }

	    public stcSaveLoadData sSaveLoadData
	    {
		    get { return m_sSaveLoadData; }
	    }
    }
}
