/*
 * Background logger thread that drains entries from its owning logger and writes them to one
 * destination. Its settings are copied from the owner once, at construction, so later changes on
 * the owner don't reach a running thread. Execute loops until Terminated: it pulls entries through
 * SafelyPickLastEntries, traces and disposes them, then sleeps FUpdateTime. StopAndTerminate moves
 * the owner's last entries into FTrailingList and drops the owner, and Execute writes that list
 * once after its loop ends. Any exception inside Execute is caught and ignored.
 */
namespace SBUtils
{
using System;

using SBStrUtils;
using SBThreading;

    internal class TElStandardGlobalLoggerThread : TElThread
    {
    protected internal TElStandardGlobalLogger FOwner;
    protected internal int FUpdateTime;
    protected internal TSBTraceDestination FDestination;
    protected internal string FFilename;
    protected internal TSBGlobalLoggerLevel FLogLevel;
    protected internal System.Collections.ArrayList FTrailingList;
    protected override void Execute()
    {
        try
        {
            System.Collections.ArrayList vEntries = new System.Collections.ArrayList();
            try
            {
                while (true)
                {
                    if (Terminated)
                        break;
                    
                    // FOwner is cleared by StopAndTerminate, so a pass that runs after that call
                    // traces an empty list until Terminated is seen.
                    if (FOwner != null)
                        FOwner.SafelyPickLastEntries(vEntries);
                    
                    TraceEntriesAndResetList(vEntries);
                    // Entries logged during the sleep wait for the next pass.
                    SBThreading.__Global.Sleep(FUpdateTime);
                }
            }
            finally
            {
                System.Object TempObj1 = vEntries;
                __Global.FreeAndNil(ref TempObj1);
                vEntries = (System.Collections.ArrayList)TempObj1;
            }
            
            
            // Reached only when the loop ends by Terminated; if the loop throws, the outer catch
            // skips this final flush of the entries StopAndTerminate collected.
            TraceEntriesAndResetList(FTrailingList);
            {
                System.Object TempObj2 = FTrailingList;
                __Global.FreeAndNil(ref TempObj2);
                FTrailingList = (System.Collections.ArrayList)TempObj2;
            }
            
        }
        catch (System.Exception E)
        {
        }
        
    }
    
    /// <summary>
    /// The trailing entries are picked before FOwner is cleared and Terminate is called, so they
    /// are already in FTrailingList when Execute leaves its loop.
    /// </summary>
    protected internal void StopAndTerminate()
    {
        if (FOwner != null)
            FOwner.SafelyPickLastEntries(FTrailingList);
        
        FOwner = null;
        Terminate();
    }
    
    /// <summary>
    /// Writes the entries that pass the level filter to FDestination without changing the list; the
    /// file is reopened for each batch.
    /// </summary>
    protected internal void TraceEntries(System.Collections.ArrayList List)
    {
        System.IO.FileStream vStream = null;
        if (List.Count == 0)
            return;
        
        if (FDestination == TSBTraceDestination.bdoNull)
            return;
        
        // we need to reopen this file
        if (FDestination == TSBTraceDestination.bdoFile && FFilename != null && FFilename.Length > 0)
        {
            // and dont report errors
            try
            {
                // Opening an existing file and seeking to its end appends; otherwise Create makes
                // a new one. If either throws, vStream stays null and file entries in this batch
                // are dropped while the loop still runs.
                if (System.IO.File.Exists(FFilename))
                {
                    vStream = new System.IO.FileStream(FFilename, System.IO.FileMode.Open);
                    vStream.Position = vStream.Length;
                }
                else
                    vStream = new System.IO.FileStream(FFilename, System.IO.FileMode.Create);
            }
            catch (System.Exception E)
            {
                vStream = null;
            }
            
        }
        
        try
        {
            int i = 0;
            for (int stop = List.Count - 1; i <= stop; i++)
            {
                TElStandardGlobalLoggerEntry vEntry;
                vEntry = List[i] as TElStandardGlobalLoggerEntry;
                // Entries above the configured level, or with level ordinal 0, are skipped; see
                // Accepted.
                if (!Accepted(vEntry.FLevel, FLogLevel))
                    continue;
                
                string vS;
                // Only file output gets a CRLF appended, because the console writes use WriteLine.
                vS = FormatLogEntryString(FDestination, vEntry, FDestination == TSBTraceDestination.bdoFile);
                switch (FDestination)
                {
                    // The custom destination formats each entry but writes nothing here.
                    case TSBTraceDestination.bdoDestCustom:
                        break;
                    case TSBTraceDestination.bdoConsole:
                        System.Console.WriteLine(vS);
                        break;
                    case TSBTraceDestination.bdoFile:
                        // try saving to file
                        if (vStream != null)
                        {
                            System.Byte[] vData;
                            vData = SBStrUtils.__Global.StrToUTF8(vS);
                            vStream.Write(vData, 0, (vData != null) ? ((System.Array)vData).Length : 0);
                        }
                        
                        break;
                    // StdOut and StdError both write to the error stream.
                    case TSBTraceDestination.bdoStdOut:
                    case TSBTraceDestination.bdoStdError:
                        System.Console.Error.WriteLine(vS);
                        break;
                    default:
                        break;
                }
            }
            
        }
        finally
        {
            System.Object TempObj3 = vStream;
            __Global.FreeAndNil(ref TempObj3);
            vStream = (System.IO.FileStream)TempObj3;
        }
        
    }
    
    /// <summary>
    /// Builds "[YYYY/MM/DD hh:mm:ss.mmm] [tick] [thread] [source] (level) line"; for example
    /// 9:05:03 and 7 ms gives "09:05:03.007".
    /// </summary>
    protected internal string FormatLogEntryString(TSBTraceDestination Dest, TElStandardGlobalLoggerEntry Entry, bool InsertNewLine)
    {
        ushort vYear;
        ushort vMonth;
        ushort vDay;
        ushort vHour;
        ushort vMin;
        ushort vSec;
        ushort vMSec;
        SBStrUtils.__Global.DecodeDateTime(Entry.FTime, out vYear, out vMonth, out vDay, out vHour, out vMin, out vSec, out vMSec);
        string vResult;
        vResult = "[" + WriteInt(vYear, 4) + "/" + WriteInt(vMonth, 2) + "/" + WriteInt(vDay, 2) + " "
            + WriteInt(vHour, 2) + ":" + WriteInt(vMin, 2) + ":" + WriteInt(vSec, 2) + "." + WriteInt(vMSec, 3) + "] ";
        
        // The tick is cast to UInt16, so only its low 16 bits are shown, padded to 10 digits: a
        // tick of 70000 prints as 0000004464.
        vResult = vResult + "[" + WriteInt((System.UInt16)Entry.FTick, 10) + "] ";
        // The thread ID is cast to int and printed as 8 hex digits.
        vResult = vResult + "[" + __Global.IntToHex((int)Entry.FThreadID, 8) + "] ";
        vResult = vResult + "[" + Entry.FSource + "] ";
        vResult = vResult + "(" + WriteLogEntryLevel(Entry.FLevel) + ") ";
        vResult += Entry.FLine;
        if (InsertNewLine)
            vResult += "\r\n";
        
        return vResult;
    }
    
    /// <summary>
    /// Traces the batch, then disposes each entry; the clear is in finally, so the list is emptied
    /// even if a dispose throws.
    /// </summary>
    protected internal void TraceEntriesAndResetList(System.Collections.ArrayList List)
    {
        TraceEntries(List);
        try
        {
            int i = 0;
            for (int stop = List.Count - 1; i <= stop; i++)
            {
                TElStandardGlobalLoggerEntry tempVar = List[i] as TElStandardGlobalLoggerEntry;
                (tempVar).Dispose();
            }
            
        }
        finally
        {
            List.Clear();
        }
        
    }
    
    /// <summary>
    /// Owner is dereferenced here, so it must not be null; the settings copied here are the ones
    /// the thread keeps using.
    /// </summary>
    public TElStandardGlobalLoggerThread(TElStandardGlobalLogger Owner) : base(true)
    {
        FOwner = Owner;
        FUpdateTime = FOwner.FUpdateTime;
        FDestination = FOwner.FDestination;
        FFilename = FOwner.FFilename;
        FLogLevel = FOwner.FLogLevel;
        FTrailingList = new System.Collections.ArrayList();
    }
    
    public override SBThreading.TElThread.MetaClass GetMetaClass()
    {
        return TElStandardGlobalLoggerThread.MetaClass.fInstance;
    }
    
    /// <summary>
    /// Rank for each level ordinal, used by Accepted; with five entries, any level ordinal outside
    /// 0 to 4 would index past the array.
    /// </summary>
    static readonly int[] InternalLevels = new int[] { 
        (int)0, (int)1, (int)2, (int)3, (int)4
    };
    /// <summary>
    /// Left-pads with zeros until the text has at least Digits characters and never truncates: 7
    /// with 3 digits gives "007", while 12345 with 2 digits stays "12345".
    /// </summary>
    private string WriteInt(System.UInt16 Value, int Digits)
    {
        string vS;
        vS = Value.ToString();
        while (true)
        {
            string tempVar = vS;
            int tempVar2;
            if (tempVar != null)
                tempVar2 = tempVar.Length;
            else
                tempVar2 = 0;
            if (tempVar2 >= Digits)
                break;
            
            vS = "0" + vS;
        }
        
        return vS;
    }
    
    /// <summary>
    /// Any level other than the four named here gets an empty label, leaving "()" in the line.
    /// </summary>
    private string WriteLogEntryLevel(TSBGlobalLoggerLevel Level)
    {
        string vResult;
        switch (Level)
        {
            case TSBGlobalLoggerLevel.gllError:
                vResult = "error";
                break;
            case TSBGlobalLoggerLevel.gllWarning:
                vResult = "warning";
                break;
            case TSBGlobalLoggerLevel.gllInfo:
                vResult = "info";
                break;
            case TSBGlobalLoggerLevel.gllDebug:
                vResult = "debug";
                break;
            default:
                vResult = "";
                break;
        }
        
        return vResult;
    }
    
    /// <summary>
    /// Because InternalLevels maps each ordinal to itself, this compares ordinals directly: with
    /// LogLevel ordinal 2, entries of ordinal 1 and 2 pass, ordinal 3 and 4 don't, and ordinal 0
    /// never passes.
    /// </summary>
    private bool Accepted(TSBGlobalLoggerLevel EntryLevel, TSBGlobalLoggerLevel LogLevel)
    {
        return((TElStandardGlobalLoggerThread.InternalLevels[(int)EntryLevel] <= TElStandardGlobalLoggerThread.InternalLevels[(int)LogLevel]) && EntryLevel != 0);
    }
    
    
        public class MetaClass : SBThreading.TElThread.MetaClass
        {
            internal static readonly MetaClass fInstance;
            
            public MetaClass() : base()
            {
            }
            
            
            public new static MetaClass Instance
            {
                get
                {
                    return fInstance;
                }
            }
            
            
            public override System.Type ActualType
            {
                get
                {
                    return typeof(TElStandardGlobalLoggerThread);
                }
            }
            
            static MetaClass()
            {
                fInstance = new MetaClass();
            }
            
            
            public object @new(TElStandardGlobalLogger Owner)
            {
                return new TElStandardGlobalLoggerThread(Owner);
            }
        }
    }
}
