using System;
using System.Runtime.InteropServices;

namespace ZwBase
{
    public enum FaultLevel
    {
        Ignorable, Recoverable, fatal, count
    }
    
    public enum ExceptionResult
    {
        Ignore, Retry, Abort
    }

    public interface IException
    {
        /// <summary>
        /// The class which throws th exception
        /// </summary>
        string Class {get;}

        /// <summary>
        /// The function where the exception throwed
        /// </summary>
        string Function {get;}

        /// <summary>
        /// The character describes the issue 
        /// </summary>
        string Fault {get;}
        /// <summary>
        /// A description of the exception
        /// </summary>
        string Description {get;}

        /// <summary>
        /// The FaultLevel of the issue 
        /// </summary>
        FaultLevel Level {get;}

        /// <summary>
        /// if the exception was handled by the special media, we say the exception is "handled"
        /// </summary>
        bool IsHandled {get;set;}

        /// <summary>
        /// throw the exception, unwind the callstack wait to catch by the upper level function
        /// the implementation has to set the IsHandled, which to true
        /// </summary>
        void Rethrow();
	
        /// <summary>
        /// deal with the exception immediately
        /// </summary>
        /// <param name="media">the media use to handle the exception</param>
        /// <returns>the suggested operation to the exception source</returns>
        ExceptionResult Emerge(IExceptionMedia media);

        /// <summary>
        /// just record the exception without surfacing to the caller
        /// </summary>
        void Log(IExceptionMedia media);

        /// <summary>
        /// determines whether the exception should rethrow or log only
        /// </summary>
        ExceptionResult Notify(IExceptionMedia media);
    }

    public class ZwException : Exception, IException
    {
        public ZwException(string cls, string func, string desc, FaultLevel level) 
            : base(cls + "." + func + " " + s_FaultDesc[(int)level] + ": " + desc)
        {
            this.m_Class = cls;
            this.m_Func = func;
            this.m_Desc = desc;
            this.m_Level = level;
        }

        public string Class    //the class throws out the exception 
        {
            get{return (null==m_Class)?String.Empty:m_Class;}
        }
        
        public string Function //the function throws out the exception 
        {
            get{return (null==m_Func)?String.Empty:m_Func;}
        }
        
        public string Fault    //the issue description
        {
            get{return s_FaultDesc[(int)m_Level];}
        }

        public string Description //the reason of the exception 
        {
            get{return (null==m_Desc)?String.Empty:m_Desc;}
        }

        public FaultLevel Level //fault level
        {
            get{return m_Level;}
        }

        public bool IsHandled
        {
            get{return m_bIsHandled;}
            set{m_bIsHandled = value;}
        }

        public virtual void Rethrow()
        {
            // Marked handled before throwing so an outer Emerge or Log does not report the same
            // exception again.
            IsHandled = true;
            throw this;
        }
	
        public virtual ExceptionResult Emerge(IExceptionMedia media)
        {
            // Only the first Emerge or Log on an exception reaches the media; afterwards the call
            // just returns Ignore.
            if(null != media && !IsHandled)
            {
                IsHandled = true;
                return media.Noise(this);
            }
            // Set even when media is null, so a later call with real media will not report it
            // either.
            IsHandled = true;
            return ExceptionResult.Ignore;
        }

        public virtual void Log(IExceptionMedia media)
        {
            // Records only if not yet handled; the flag is set either way so a repeated Log writes
            // once.
            if(null != media && !IsHandled)
                media.RecordSilently(this);
            IsHandled = true;
            return;
        }

        public ExceptionResult Notify(IExceptionMedia media)
        {
            // With no media to report to, the caller is told to abort whatever the level.
            if(null == media)
                return ExceptionResult.Abort;
            // Relies on the enum order Ignorable, Recoverable, fatal: the two lower levels are
            // logged quietly and the caller continues, while fatal goes to Emerge and lets the
            // media pick the result.
            if(this.Level <= FaultLevel.Recoverable)
            {
                this.Log(media);
                return ExceptionResult.Ignore;
            }
            else
                return this.Emerge(media);
        }

        //////////////////////////////////////////////////////////////////////////////////////////
        //private members
        //
        private readonly string m_Class, m_Func;
        private readonly string m_Desc;
        private readonly FaultLevel m_Level;
        private bool m_bIsHandled;
        //
        private static readonly string[] s_FaultDesc = {"fail", "error", "fatal error"};
    }

    ////
    //
    // InvalidArgException
    //
    // when the function receives a wrong argument ...
    ////
    public class InvalidArgException : ZwException
    {
        /// <summary>
        /// The argument text is placed into s_strDesc, so this exception is always fatal with an
        /// "Invalid args" description.
        /// </summary>
        public InvalidArgException(string cls, string func, string arg) 
            : base(cls, func, String.Format(s_strDesc, arg), FaultLevel.fatal) 
        {
        }

        //////////////////////////////////////////////////////////////////////////////////////////
        //private members

        private static readonly string s_strDesc = "Invalid args : {0}";
    }

    ////
    //
    // LogicalException
    //
    // logical failed, mainly error sequence or did something illogical
    ////
    public class LogicalException : ZwException
    {
        public LogicalException(string cls, string func, string desc) 
            : base(cls, func, desc, FaultLevel.fatal) 
        {
        }
    }

    ////
    //
    // InputStreamException
    //
    // Input binary sequence interpret error
    ////
    public class InputStreamException : LogicalException
    {
        public InputStreamException(string cls, string func, string desc) : base(cls, func, desc) {}
    }

    ////
    //
    // IllogicalOperationException
    //
    // something illogical
    ////
    public class IllogicalOperationException : LogicalException
    {
        public IllogicalOperationException(string cls, string func, string desc) : base(cls, func, desc) {}
    }

    ////
    //
    // FileNotExistsException
    //
    // Open a non-exists file
    ////
    public class FileNotExistsException : ZwException
    {
        /// <summary>
        /// Recoverable, so Notify only logs it and returns Ignore rather than surfacing it to the
        /// user.
        /// </summary>
        public FileNotExistsException(string cls, string func, string fn) 
            : base(cls, func, String.Format(@"file : ""{0}"" does not exist", fn), FaultLevel.Recoverable) 
        {
        }
    }

    ////
    //
    // FeaturesNotSupportedException
    //
    // if your program implement a simplified function or leave some issue you want to deal with 
    // later, use this exception to mark that
    ////
    public class FeaturesNotSupportedException : ZwException
    {
        public FeaturesNotSupportedException(string cls, string func, string desc) 
            : base(cls, func, desc, FaultLevel.fatal) 
        {
        }
    }

    /////
    //
    // AssemblyException
    //
    // used when assembly objects if work improper
    ////
    public class AssemblyException : ZwException
    {
        public AssemblyException(string cls, string func, string desc) 
            : base(cls, func, desc, FaultLevel.fatal)
        {
        }
    }

    ////
    //
    // VirtualFunctionNotOverrideException
    //
    // You should always use this exception within a virtual function, as default behavior 
    // of the function if not overrided. In this case, program should catch and analize 
    // this exception to find out if the behavior consistent with your expection.
    ////
    public class VirtualFunctionNotOverrideException : LogicalException
    {
        public VirtualFunctionNotOverrideException(string cls, string func) 
            : base(cls, func, String.Format("function \"{0}\" should be overriden by class \"{1}\"", func, cls)) {}
    }
    
    ////
    //
    // SystemExceptionCarrier
    //
    // a system exception which has a short message carried on the exception reason.
    // you should always throw the carrier in order to compare the exception easier than 
    // compare it the original exception's message.
    ////
    public class SystemExceptionCarrier : ZwException
    {
        public SystemExceptionCarrier(string cls, string func, FaultLevel fl, Exception ex) 
            : base(cls, func, ex.Message, fl)
        {
            // Keeps the wrapped exception alongside the short message.
            m_sysEx = ex;
        }
        
        //////////////////////////////////////////////////////////////////////////////////////////
        //private data members

        private Exception m_sysEx;
    }

    ////
    //
    // IExceptionMedia
    //
    // Media handles exceptions to decide what to do in some cases
    // the media also has some duty to log exceptions for later reading
    ////
    public interface IExceptionMedia
    {
        /// <summary>
        /// prints out the exception message to current output device
        /// </summary>
        /// <param name="se">the occurred exception</param>
        /// <returns>a suggested operation to the exception source</returns>
        ExceptionResult SystemNoise(Exception se);

        /// <summary>
        /// prints out the exception message to current output device
        /// </summary>
        /// <param name="e">the occurred exception</param>
        /// <returns>a suggested operation to the exception source</returns>
        ExceptionResult Noise(IException e);

        /// <summary>
        /// records the exception occurred silently, mentions about the frequency of occurrence
        /// </summary>
        /// <param name="e">the occurred exception, generally the fault level of the exception should not exceed "Recoverable"</param>
        /// <remarks>You should never stop the running program here.</remarks>
        void RecordSilently(IException e);

        /// <summary>
        /// records an event
        /// </summary>
        /// <param name="message">the message of the event</param>
        void RecordEvent(string message);

        /// <summary>
        /// records a warning, which is more serious than event
        /// </summary>
        /// <param name="message">the message of the event</param>
        void RecordWarning(string message);

        /// <summary>
        /// records a error, which is most serious
        /// </summary>
        /// <param name="message">the message of the event</param>
        void RecordError(string message);
    }
}
