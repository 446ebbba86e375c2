using System;
using System.Runtime.InteropServices;

namespace Sage.GoldInterop
{
	public class tsxUseCounter : IDisposable
	{
		static int LOCK_UNOPENED;
		static int PATH_SIZE;
		static int MAX_LOCKS;

		private const int SEEK_SET = 0;
		private const int SEEK_CUR = 1;
		private const int LK_UNLCK = 0;
		private const int LK_NBLCK = 2;

		unsafe sbyte* m_szAbbr;
		int m_nMaxUses;
		UseStatusEnum m_eStat;
		int m_lockHandle;

    static tsxUseCounter()
    {
      MAX_LOCKS = 1000;
      PATH_SIZE = 255;
      LOCK_UNOPENED = -1;
    }

    public unsafe tsxUseCounter(string lockDir, string abbr, int maxUses)
    {
      m_szAbbr = (sbyte*)Marshal.StringToHGlobalAnsi(abbr);
      m_nMaxUses = maxUses;
      m_lockHandle = LOCK_UNOPENED;
      m_eStat = UseStatusEnum.USE_OK;

      if (!IsUseCountApplicable())
        return;

      //	One lock file a product; its byte i is seat i
      string path = System.IO.Path.Combine(lockDir, abbr + ".lck");
      if (path.Length > PATH_SIZE || (m_lockHandle = Module1._open(path)) == LOCK_UNOPENED)
      {
        m_eStat = UseStatusEnum.USE_ERROR;
        return;
      }

      //	Take the first free seat and hold it until Dispose
      m_eStat = UseStatusEnum.USE_LIMIT_EXCEEDED;
      for (int i = 0; i < m_nMaxUses && i < MAX_LOCKS; ++i)
      {
        Module1._lseek(m_lockHandle, i, SEEK_SET);
        if (Module1._locking(m_lockHandle, LK_NBLCK, 1) == 0)
        {
          m_eStat = UseStatusEnum.USE_OK;
          break;
        }
      }
    }

    void DisposeCore()
    {
      internal_Dispose();
    }

    public UseStatusEnum UseStatus
    {
      get{return m_eStat;}
    }

    public unsafe void internal_Dispose()
    {
      if (m_szAbbr != null)
      {
        Marshal.FreeHGlobal((IntPtr)m_szAbbr);
        m_szAbbr = null;
      }

      CloseLockFile();
    }

    public int MaxUses
    {
      get { return m_nMaxUses; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsUseCountApplicable()
    {
      // A zero or negative limit means seats are not counted.
      return (m_nMaxUses > 0);
    }

    public int CurrentUses
    {
      get
      {
        int iCount = 0;

        //	If we failed to open lock file, no uses are counted
        if ((m_lockHandle != LOCK_UNOPENED) && (m_eStat != UseStatusEnum.USE_ERROR))
        {
          Module1._lseek(m_lockHandle, 0, SEEK_SET);

          for (int i = 0; i < m_nMaxUses; ++i)
          {
            //  Is this lock in use? (i.e. already locked by someone else?)
            int stat;
            // A failed non-blocking lock on this byte means another holder has it, so it counts
            // as a used seat.
            stat = Module1._locking(m_lockHandle, LK_NBLCK, 1);

            if (stat == -1)
              ++iCount;
            else
            {
              //	We locked it, so release lock immediately.
              // Release at once so that probing never takes a seat itself.
              Module1._locking(m_lockHandle, LK_UNLCK, 1);
            }

            // Step one byte so that slot i is byte i; with m_nMaxUses 5, bytes 0 to 4 are
            // probed.
            Module1._lseek(m_lockHandle, 1, SEEK_CUR);

            //	Just in case
            if (i + 1 >= MAX_LOCKS) break;
          }
        }

        return iCount;
      }
    }

    public enum UseStatusEnum
    {
      USE_OK = 0,	//	OK, locked unique use
      USE_LIMIT_EXCEEDED,		//	Too many uses
      USE_ERROR		//	Bad init or run-time error
    }

    void CloseLockFile()
    {
      if (m_lockHandle != LOCK_UNOPENED)
      {
        Module1._close(m_lockHandle);
        // Reset so that a second dispose does not close the handle again.
        m_lockHandle = LOCK_UNOPENED;
      }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
        DisposeCore();
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
