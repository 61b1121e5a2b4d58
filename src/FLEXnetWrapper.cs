using System;
using System.Runtime.InteropServices;

namespace Agilent.B1500.License
{
    /// <summary>
    /// Static-only wrapper over the native license-manager library. Every call into the library is
    /// made while holding the lock on one shared object, so calls from different threads never
    /// overlap; the private constructor keeps it from being instantiated.
    /// </summary>
    class FLEXnetWrapper
    {
        #region Constants

        ////////////////////////////
        // Debug/error message mode
        public const int LM_RESTRICTIVE = 1;
        /// <summary>
        /// The debug/error message modes are plain values 1 to 4. Only one of them should be
        /// chosen, and the bit masks below may then be or'ed onto it.
        /// </summary>
        public const int LM_QUEUE       = 2;
        public const int LM_FAILSAFE    = 3;
        public const int LM_LENIENT     = 4;

        // These are bit-masks to be "or'ed" with the
        // above constants to further specify modes
        public const int LM_MANUAL_HEARTBEAT    = 0x100;
        public const int LM_RETRY_RESTRICTIVE   = 0x200;
        public const int LM_CHECK_BADDATE       = 0x800;


        /////////////////////////////////
        // Attributes: "lt_set_attr_int()"
        // Numbers indicated are attribute types
        // 0-31 are reserved
        public const int LM_A_DECRYPT_FLAG = 1;
        public const int LM_A_DISABLE_ENV = 2;
        public const int LM_A_LICENSE_FILE = 3;
        public const int LM_A_CRYPT_CASE_SENSITIVE = 4;
        public const int LM_A_GOT_LICENSE_FILE = 5;
        public const int LM_A_CHECK_INTERVAL = 6;
        public const int LM_A_RETRY_INTERVAL = 7;
        public const int LM_A_TIMER_TYPE = 8;
        public const int LM_A_RETRY_COUNT = 9;
        public const int LM_A_CONN_TIMEOUT = 10;
        public const int LM_A_NORMAL_HOSTID = 11;
        public const int LM_A_USER_EXITCALL = 12;
        public const int LM_A_USER_RECONNECT = 13;
        public const int LM_A_USER_RECONNECT_DONE = 14;
        public const int LM_A_USER_CRYPT = 15;
        public const int LM_A_USER_OVERRIDE = 16;
        public const int LM_A_HOST_OVERRIDE = 17;
        public const int LM_A_PERIODIC_CALL = 18;
        public const int LM_A_PERIODIC_COUNT = 19;
        // 20 = lft_set_id_types()
        public const int LM_A_NO_TRAFFIC_ENCRYPT = 21;
        public const int LM_A_USE_START_DATE = 22;
        public const int LM_A_MAX_TIMEDIFF = 23;
        public const int LM_A_DISPLAY_OVERRIDE = 24;
        public const int LM_A_ETHERNET_BOARDS = 25;
        // 26 = lc_matches_list
        public const int LM_A_LINGER = 27;
        // 28 = lc_set_model_id()
        public const int LM_A_SETITIMER = 29;
        public const int LM_A_SIGNAL = 30;
        public const int LM_A_TRY_COMM = 31;

        // lt_get_attr_***
        // Numbers indicated are attribute types
        // 32-63 are reserved
        public const int LM_A_VERSION = 32;
        public const int LM_A_REVISION = 33;
        public const int LM_A_COMM_TRANSPORT = 34;
        public const int LM_A_CHECKOUT_DATA = 35;
        public const int LM_A_PROCESS_UPGRADE = 36;
        public const int LM_A_DIAGS_ENABLED = 37;
        public const int LM_A_REDIRECT_VERIFY = 38;
        public const int LM_A_HOSTID_PARSE = 39;
        public const int LM_A_VENDOR_GETHOSTID = 40;
        public const int LM_A_VENDOR_PRINTHOSTID = 41;
        public const int LM_A_VENDOR_CHECKID = 42;
        // No 43 - If set, do not call gethostname - probably a Small Machines request
        public const int LM_A_ALLOW_SET_TRANSPORT = 44;
        public const int LM_A_CHECKOUTFILTER = 45;
        public const int LM_A_LICENSE_FILE_PTR = 46;
        public const int LM_A_ALT_ENCRYPTION = 47;
        public const int LM_A_VD_GENERIC_INFO = 48;
        public const int LM_A_VD_FEATURE_INFO = 49;
        // No 50 - GEN_ hostid
        public const int LM_A_LF_LIST = 51;
        public const int LM_A_PLATFORM_OVERRIDE = 52;
        public const int LM_A_PORT_HOST_PLUS = 53;
        // No 54 - See Lmgrd
        // No 55 - No the VM
        public const int LM_A_LICENSE_DEFAULT = 56;
        public const int LM_A_CAPACITY = 57;
        public const int LM_A_VENDOR_ID_DECLARE = 58;
        public const int LM_A_GENERIC_SERVER_OK = 59;
        public const int LM_A_USING_GENERIC_SERVER = 60;
        public const int LM_A_RETRY_CHECKOUT = 61;
        public const int LM_A_SUPPORT_HP_IDMODULE = 62;
        public const int LM_A_TCP_TIMEOUT = 63;

        // lt_set_attr_***
        // Numbers indicated are attribute types
        // 64-127 are reserved
        public const int LM_A_CHECK_BADDATE = 64;
        public const int LM_A_BEHAVIOR_VER = 65;
        public const int LM_A_LKEY_START_DATE = 66;
        public const int LM_A_LKEY_LONG = 67;
        public const int LM_A_LONG_ERRMSG = 68;
        public const int LM_A_LICENSE_CASE_SENSITIVE = 69;
        public const int LM_A_LICENSE_FMT_VER = 70;
        public const int LM_A_PC_PROMPT_FOR_FILE = 71;
        public const int LM_A_MAX_LICENSE_LEN = 72;
        public const int LM_A_INTERNAL1 = 73;
        public const int LM_A_USER_CRYPT_FILTER = 74;
        public const int LM_A_USER_CRYPT_FILTER_GEN = 75;
        public const int LM_A_CKOUT_INSTALL_LIC = 76;
        // No 77 - not used
        public const int LM_A_PERROR_MSGBOX = 78;
        public const int LM_A_BORROW_OK = 79;
        public const int LM_A_RELEASE_PATCH = 80;
        public const int LM_A_WINDOWS_MODULE_HANDLE = 81;

        // lt_get_attr_***
        // 82-85 for set/get attributes used later

        // lt_set_attr_***
        // 86-127 reserved
        public const int LM_A_JAVA_LIC_FMT = 86;
        public const int LM_A_SIGN_LEVEL = 87;
        public const int LM_A_PHASE2_APP = 88;
        public const int LM_A_PHASE2_GEN = 89;
        public const int LM_A_PUBKEY = 90;
        public const int LM_A_INTERNAL2 = 91;
        public const int LM_A_STRENGTH_OVERRIDE = 92;
        public const int LM_A_BORROW_EXPIRE = 93;
        public const int LM_A_BORROW_STRING = 94; // 3.5-specific
        public const int LM_A_MT_HEARTBEAT = 95;
        public const int LM_A_BORROW_STAT = 96;
        public const int LM_A_NO_MT_CONNECT = 97;
        public const int LM_A_MT_CONNECT = 98;

        // lt_get_attr_***
        // 99-100 used in get attributes earlier

        // lt_set_attr_***
        // 101-127  reserved
        public const int LM_A_USER_EXITCALL_EX = 101;
        public const int LM_A_USER_RECONNECT_EX = 102;
        public const int LM_A_USER_RECONNECT_DONE_EX = 103;
        public const int LM_A_CHECKOUTFILTER_EX = 104;
        public const int LM_A_VENDOR_CALLBACK_DATA = 105;
        public const int LM_A_CHECKOUTFILTERLAST_EX = 106;
        public const int LM_A_USE_FQDN = 110;
        public const int LM_A_LKEY_CASE_SENSITIVE = 115;
        public const int LM_A_SEND_OLDEST_SIGNATURE = 120;
        public const int LM_A_APP_DISABLE_CACHE_READ = 130;
        public const int LM_A_SUB_MINOR_REVISION = 140;
        public const int LM_A_PATCH_NUMBER = 141;

        // For lt_set_attr and lt_get_attr
        // 200 - 210: For lc_ts_access usage

        public const int LM_A_TS_CHECK_BADDATE      = 200; // lc_ts_access() usage
        public const int LM_A_SORT_TS_FIRST         = 201; // lc_ts_access() usage


        //////////////////////////////////
        // CHECKOUT USAGE
        public const int LM_CO_NOWAIT = 0;
        public const int LM_CO_WAIT = 1;
        public const int LM_CO_QUEUE = 2;
        public const int LM_CO_LOCALTEST = 3; // Currently only works with old seeds


        ///////////////////////////////
        // CHECKIN USAGE
        public const int LM_CI_ALL_FEATURES = 0;


        ////////////////////////////////
        // FEATURE MODIFIERS
        public const int LM_DUP_NONE    = (1<<14);
        /// <summary>
        /// LM_DUP_SITE is zero, so or'ing it with the other duplicate-grouping flags leaves them
        /// unchanged. LM_DUP_NONE is a separate high bit (1 &lt;&lt; 14 = 16384) that does not
        /// overlap with the low flags.
        /// </summary>
        public const int LM_DUP_SITE    = 0;
        public const int LM_DUP_USER    = 1;
        public const int LM_DUP_HOST    = 2;
        public const int LM_DUP_DISP    = 4;
        public const int LM_DUP_VENDOR  = 8;
        public const int LM_DUP_BUNDLE  = 0x10;

        ////////////////////////////
        // ERRORS
        public const int LM_NOERROR = 0;           /* No error - hooray */
        /// <summary>
        /// Error codes are zero for success and negative for failure. Callers should compare
        /// against these named constants rather than test the sign alone.
        /// </summary>
        public const int LM_NOCONFFILE = -1;       /* Can't find config file */
        public const int LM_BADFILE = -2;          /* Config file has a bad line */

        public const int LM_NOSERVER = -3;         /* Can't connect to the server */
        public const int LM_MAXUSERS = -4;         /* Couldn't check out a license */
        public const int LM_NOFEATURE = -5;        /* Server doesn't support this feature */
        public const int LM_NOSERVICE = -6;        /* Can't find service */
        public const int LM_NOSOCKET = -7;         /* Can't connect to daemon */

        public const int LM_BADCODE = -8;          /* Client software error */
        public const int LM_NOTTHISHOST = -9;      /* License only runs on different node */
        public const int LM_LONGGONE = -10;        /* Server software is newer than client software */
        public const int LM_BADDATE = -11;         /* Bad start date */
        public const int LM_BADCOMM = -12;         /* Client/server comm error */
        public const int LM_NO_SERVER_IN_FILE = -13;
        public const int LM_BADHOST = -14;         /* server host doesn't match license file */
        public const int LM_CANTCONNECT = -15;     /* Can't connect to vendor daemon */
        public const int LM_CANTREAD = -16;
        public const int LM_CANTWRITE = -17;

        public const int LM_NOSERVSUPP = -18;
        public const int LM_SELECTERR = -19;
        public const int LM_SERVBUSY = -20;
        public const int LM_OLDVER = -21;          /* Vendor daemon is older than client software */
        public const int LM_CHECKINBAD = -22;      /* Tried to check in a feature that was never checked out */
        public const int LM_BUSYNEWSERV = -23;
        public const int LM_USERSQUEUED = -24;
        public const int LM_SERVLONGGONE = -25;
        public const int LM_TOOMANY = -26;
        public const int LM_CANTREADKMEM = -27;
        public const int LM_CANTREADVMUNIX = -28;
        public const int LM_CANTFINDETHER = -29;
        public const int LM_NOREADLIC = -30;
        public const int LM_TOOEARLY = -31;
        public const int LM_NOSUCHATTR = -32;
        public const int LM_BADHANDSHAKE = -33;
        public const int LM_CLOCKBAD = -34;
        public const int LM_FEATQUEUE = -35;
        public const int LM_FEATCORRUPT = -36;
        public const int LM_BADFEATPARAM = -37;
        public const int LM_FEATEXCLUDE = -38;
        public const int LM_FEATNOTINCLUDE = -39;
        public const int LM_CANTMALLOC = -40;
        public const int LM_NEVERCHECKOUT = -41;
        public const int LM_BADPARAM = -42;
        public const int LM_NOKEYDATA = -43;
        public const int LM_BADKEYDATA = -44;
        public const int LM_FUNCNOTAVAIL = -45;
        public const int LM_DEMOKIT = -46;
        public const int LM_NOCLOCKCHECK = -47;
        public const int LM_BADPLATFORM = -48;
        public const int LM_DATE_TOOBIG = -49;         /* Start-Date too big (can't decode) */
        public const int LM_EXPIREDKEYS = -50;         /* expire packages not supported */
        public const int LM_NOFLEXLMINIT = -51;
        public const int LM_NOSERVRESP = -52;          /* Server truncated sending license */
        public const int LM_CHECKOUTFILTERED = -53;
        public const int LM_NOFEATSET = -54;
        public const int LM_BADFEATSET = -55;
        public const int LM_CANTCOMPUTEFEATSET = -56;
        public const int LM_SOCKETFAIL = -57;
        public const int LM_SETSOCKFAIL = -58;         /* get socket failed: call lt_get_errno */
        public const int LM_BADCHECKSUM = -59;
        public const int LM_SERVBADCHECKSUM = -60;     /* Server-client file mismatch */
        public const int LM_SERVNOREADLIC = -61;
        public const int LM_NONETWORK = -62;

        public const int LM_NOTLICADMIN = -63;         /* not a license admin (lmadmin) */
        public const int LM_REMOVETOOSOON = -64;       /* Removal request too early */
        public const int LM_BADVENDORDATA = -65;       /* lt_set_attr(LM_A_VENDOR_OVERRIDE) is bad */
        public const int LM_LIBRARYMISMATCH = -66;     /* lmgr.dll doesn't match other *.dlls */
        public const int LM_NONETOBORROW = -67;        /* Client wasn't able to contact server */
        public const int LM_NOBORROWSUPP = -68;        /* Server doesn't support borrowing */
        public const int LM_NOTONSERVER = -69;         /* Client attemptd to checkout a borrowed license on the server */
        public const int LM_BORROWLOCKED = -70;        /* Tampering detected in floating option */
        public const int LM_BAD_TZ = -71;              /* tz env vble is bad or missing */
        public const int LM_OLDVENDORDATA = -72;       /* lt_set_attr_vendor_data is old */
        public const int LM_LOCALFILTER = -73;         /* part of newer interface */
        public const int LM_ENDPATH = -74;             /* too many license identifiers */
        public const int LM_VMS_SETIMR_FAILED = -75;
        public const int LM_INTERNAL_ERROR = -76;      /* Internal error (vms only) */

        public const int LM_BAD_VERSION = -77;         /* lmgrd can't handle a lower numbered vendor daemon */
        public const int LM_NOADMINAPI = -78;          /* No administration API */
        public const int LM_NOFILEOPS = -79;           /* No file ops, license files not enabled */
        public const int LM_NODATAFILE = -80;          /* No lmdata file */
        public const int LM_NOFILEVSEND = -81;
        public const int LM_BADPKG = -82;              /* bad package string in path */
        public const int LM_SERVOLDVER = -83;
        public const int LM_USER_BASED = -84;          /* user-based license won't serve other hosts */
        public const int LM_NOSERVCAP = -85;           /* No capability exchange between client and server */
        public const int LM_OBJECTUSED = -86;          /* Caller tried to destroy an lt_job object that was in use */
        public const int LM_MAXLIMIT = -87;            /* Client tried a checkout more licenses than allowed */
        public const int LM_BADSYSDATE = -88;          /* System date isn't valid */

        public const int LM_PLATNOTLIC = -89;          /* lt_get_licenses() did not include the current platform */
        public const int LM_FUTURE_FILE = -90;         /* can't do with the cur rev of lmgr, may work with newer */
        public const int LM_DEFAULT_SEEDS = -91;       /* unable to determine vendor seed */
        public const int LM_SERVER_REMOVED = -92;      /* license file removed from server */
        public const int LM_POOL = -93;                /* POOL features not supported */
        public const int LM_LGEN_VER = -94;            /* MAX_VER for this version is exceeded */
        public const int LM_NOT_THIS_HOST = -95;       /* hostname is not in "this_host" */
        public const int LM_HOSTDOWN = -96;            /* License server machine is down */
        public const int LM_VENDOR_DOWN = -97;         /* Vendor daemon is down */
        public const int LM_CANT_DECIMAL = -98;        /* Decimal not convertible (ssi) */

        public const int LM_BADDECFILE = -99;          /* Decimal format file is bad (ssi) */
        public const int LM_REMOVE_LINGER = -100;      /* Server is waiting to remove a checked-in license */
        public const int LM_RESVFOROTHERS = -101;      /* licenses are reserved for others */

        /*
         * borrow-only specific errors
         */
        public const int LM_BORROW_ERROR = -102;
        public const int LM_TSOK_ERR = -103;           /* ts is not OK, run lmborrow reset <pkg> on server machine */
        public const int LM_BORROW_TOOLONG = -104;
        public const int LM_UNBORROWED_ALREADY = -105; /* already unborrowed this one */
        public const int LM_SERVER_MAXED_OUT = -106;
        public const int LM_NOBORROWCOMP = -107;       /* no support for component borrowing */
        public const int LM_BORROW_METEREMPTY = -108;  /* Meter stand at zero. (float by borrow) */
        public const int LM_NOBORROWMETER = -109;      /* No support for metered borrowing */

        public const int LM_NODONGLE = -110;           /* No dongle Support on this platform */
        public const int LM_NORESLINK = -111;          /* That reservation function not supported by server */
        public const int LM_NODONGLEDRIVER = -112;     /* There is a server, but a dongle access failed */
        public const int LM_FLEXLOCK2CKOUT = -113;     /* FLEX_LOCK()/unlock() need to checkout license */
        public const int LM_SIGN_REQ = -114;           /* License is missing a SIGN= or SIGN2= */
        public const int LM_PUBKEY_ERR = -115;         /* Public key is invalid */
        public const int LM_NOTRLSUPPORT = -116;       /* Trail reading/writing not supported in this FlexLM version (VK) */
        /// <summary>
        /// This shares the value -116 with LM_NOTRLSUPPORT, so a returned -116 cannot be told apart
        /// by value.
        /// </summary>
        public const int LM_NOCROSUPPORT = -116;

        public const int LM_BORROW_LINGER_ERR = -117;  /* Could not set up borrow LINGER (WINNT) */
        public const int LM_BORROW_EXPIRED = -118;     /* Borrowed feature is expired - local server may have rolled clock back */
        public const int LM_MUST_BE_LOCAL = -119;      /* Operation requires a local license */
        public const int LM_BORROW_DOWN = -120;        /* Borrowing not supported by server (server is down) */

        public const int LM_FLOATOK_ONEHOSTID = -121;
        public const int LM_BORROW_DELETE_ERR = -122;  /* lt_delete_borrow_info() failed because info already read */
        public const int LM_BORROW_RETURN_EARLY_ERR = -123; /* lt_return_borrow_handle() failed because license not returned */
        public const int LM_BORROW_RETURN_SERVER_ERR = -124; /* Cannot contact server to return borrow */
        public const int LM_CANT_CHECKOUT_JUST_PACKAGE = -125; /* Can't checkout just a package, must checkout a feature */
        public const int LM_COMPOSITEID_INIT_ERR = -126; /* Error initializing composite ID identification */
        public const int LM_COMPOSITEID_ITEM_ERR = -127; /* Item could not be read correctly or a bad value was found */
        public const int LM_BORROW_MATCH_ERR = -128;  /* lt_borrow_vendor_matches() failed -- not enough room in borrowinfo struct for all borrowed licenses */
        public const int LM_NULLPOINTER = -129;  /* Client passed NULL pointer to an API function where one is not allowed */
        public const int LM_BADHANDLE = -130;    /* Client passed a bad or NULL handle */
        public const int LM_EMPTYSTRING = -131;  /* An empty string was passed to an LM API function */
        public const int LM_BADMEMORYACCESS = -132; /* Unexpected memory access error encountered */
        public const int LM_NOTSUPPORTED = -133; /* The requested operation is not currently supported */
        public const int LM_NULLJOBHANDLE = -134;/* NULL job handle passed to license function */

        public const int LM_EVENTLOG_INIT_ERR = -135; /* Unable to open event log - permission? */
        public const int LM_EVENTLOG_DISABLED = -136; /* Event logging is disabled */
        public const int LM_EVENTLOG_WRITE_ERR = -137; /* Unable to write event log - disk full? */

        public const int LM_BADINDEX = -138;  /* Index was beyond range of list */
        public const int LM_TIMEOUT = -139;  /* Timed out while communicating with server. */
        public const int LM_BADCOMMAND = -140;  /* Got a bad command from the server. */

        /* following notification packet werent supported before Vendor Defined Checkin Exit ... */

        public const int LM_SOCKET_BROKEN_PIPE = -141;  /* Server closed the socket on us */
        public const int LM_INVALID_SIGNATURE = -142;   /* The license signature wasn't RSA verified */
        public const int LM_UNCOUNTED_NOT_SUPPORTED = -143; /* Uncounted feature not supported on server */
        public const int LM_REDUNDANT_SIGNATURES = -144;/* There are two different SIGN strings in the license */

        public const int LM_BADCODE_V71_LK = -145;/* string version 7.1 feature keys not supported */
        public const int LM_BADCODE_V71_SIGN = -146;/* string version 7.1 signing not supported */
        public const int LM_BADCODE_V80_LK = -147;/* string version 8.0 feature keys not supported */
        public const int LM_BADCODE_V80_SIGN = -148;/* string version 8.0 signing not supported */
        public const int LM_BADCODE_V81_LK = -149;/* string version 8.1 feature keys not supported */
        public const int LM_BADCODE_V81_SIGN = -150;/* string version 8.1 signing not supported */
        public const int LM_BADCODE_V81_SIGN2 = -151;/* string version 8.1 signing2 not supported */
        public const int LM_BADCODE_V84_LK = -152;/* string version 8.2 feature keys not supported */
        public const int LM_BADCODE_V84_SIGN = -153;/* string version 8.2 signing keys not supported */
        public const int LM_BADCODE_V84_SIGN2 = -154;/* string version 8.2 signing2 keys not supported */

        /* Nodelock combo error -- didnt have both FLEXid and std lic */
        public const int LM_LK_REQ = -155;                   /* Did not have both FLEXid and std Node lic */

        /* User "username" for FLEXid is not valid in this license code */
        public const int LM_BADAUTH = -156;

        /* Repair Activation needed or lost -- exceeds allowed number of repairs */
        public const int LM_REPAIR_NEEDED = -157;

        /* trusted storage open failure */
        public const int LM_TS_OPEN = -158;

        /* bad fulfillment */
        public const int LM_BAD_FULFILLMENT = -159;
        public const int LM_BAD_ACTREQ = -160;
        public const int LM_TS_NO_FULFILL_MATCH = -161;

        /* bad activation response or no feature name match */
        public const int LM_BAD_ACT_RESP = -162;

        /* License can't be returned */
        public const int LM_CANTRETURN = -163;

        /* Can't remain to remain inactivated -- more than 2x allowed number of returns obtained */
        public const int LM_RETURNEXCEEDSMAX = -164;

        /* No repairs left -- cannot repair without returning activation license */
        public const int LM_NO_REPAIRS_LEFT = -165;

        /* License capability indicates this is not allowed to run here, for example 'FOR'= host limitation */
        public const int LM_NOT_ALLOWED = -166;

        public const int LM_ENTLEXCLUDE = -167;
        public const int LM_ENTLNOTINCLUDE = -168;

        public const int LM_ACTIVATION = -169;

        /* trusted storage has a bad date (time moved back?) */
        public const int LM_TS_BADDATE = -170;

        public const int LM_ENCRYPTION_FAILED = -171;
        public const int LM_DECRYPTION_FAILED = -172;
        public const int LM_BADCONTEXT = -173;

        /// <summary>
        /// This equals LM_BADCONTEXT, the lowest error code listed here. Any code added below -173
        /// falls outside this range.
        /// </summary>
        public const int LM_LAST_ERRNO = -173;

        #endregion

        #region Static driver object
        /// <summary>
        /// This is the single lock object used by every wrapper method below, so at most one native
        /// call runs at a time.
        /// </summary>
        static readonly Object driver = new Object();
        #endregion

        #region Constructor
        private FLEXnetWrapper() { }
        #endregion

        #region Imported functions

        #region For job handling
        /// <summary>
        /// lt_new_job() - Create a new license job object
        /// </summary>
        /// <returns></returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern int lt_new_job();


        /// <summary>
        /// lt_free_job() - Free all license attributes and memory
        /// </summary>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void lt_free_job();
        #endregion

        #region For FLE(x)net license management

        /// <summary>
        /// Initialize FLE(x)net and allow license key functions which require this
        /// </summary>
        /// <returns>LM_NOERROR if success, Otherwise error code</returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern int lt_flexinit();

        /// <summary>
        /// Terminate use of FLE(x)net
        /// </summary>
        /// <returns>LM_NOERROR if success, Otherwise error code</returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern int lt_flexcleanup();


        /// <summary>
        /// checkout(feature, version, licenses, flag, group) - License check-out
        /// </summary>
        /// <param name="feature">feature to checkout</param>
        /// <param name="version">minimum version of feature to checkout ("1.0", ...etc)</param>
        /// <param name="licenses">number of licenses to checkout</param>
        /// <param name="flag">feature flag (LM_CO_NOWAIT/LM_CO_WAIT/LM_CO_QUEUE)</param>
        /// <param name="group">default: 0</param>
        /// <returns></returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern int lt_checkout(string feature, string version,
                                                    int licenses, int flag, int group);


        /// <summary>
        /// checkin(feature, keepConnection) - License check-in
        /// </summary>
        /// <param name="feature">feature to check-in</param>
        /// <param name="keepConnection">Keep connection with FNP? Normally 0</param>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void lt_checkin(string feature, int keepConnection);


        /// <summary>
        /// lt_heartbeat() - Send heartbeat to FNP server
        /// Used when LM_MANUAL_HEARTBEAT is specified or
        /// unsuccessful connect with server happened ever
        /// </summary>
        /// <returns>1 if success otherwise error code</returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern int lt_heartbeat();
        #endregion

        #region For error handling

        /// <summary>
        /// GetErrorNumber() - Get the error number for the given job
        /// </summary>
        /// <returns>error number if success otherwise LM_NULLJOBHANDLE</returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern int lt_get_error_number();


        /// <summary>
        /// Get the feature name for which the last error occurred
        /// </summary>
        /// <returns>Feature name string or NULL on error</returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern char* lt_get_error_feature();


        /// <summary>
        /// Get the error string for the last error that occurred
        /// </summary>
        /// <returns>Error string or empty string "" on error</returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern char* lt_get_error_string();
        #endregion

        #region For attribute handling

        /// <summary>
        /// lt_get_attr_int(attr) - Retrieve a license job attribute
        /// </summary>
        /// <param name="attr">License job attribute to retrieve</param>
        /// <returns>Attribute value</returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern int lt_get_attr_int(int attr);


        /// <summary>
        /// lt_get_attr_string(attr) - Retrieve a license job attribute
        /// </summary>
        /// <param name="attr">License job attribute to retrieve</param>
        /// <returns>Attribute string</returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern char* lt_get_attr_string(int attr);


        /// <summary>
        /// lt_set_attr_int(attr, value) - Set a license job attribute
        /// </summary>
        /// <param name="attr">License attribute type to set</param>
        /// <param name="value">Value of the license job attribute key</param>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void lt_set_attr_int(int attr, int value);


        /// <summary>
        /// lt_set_attr_string(attr, value) - Set a license job attribute
        /// </summary>
        /// <param name="attr">License attribute type to set</param>
        /// <param name="value">Value of the license job attribute key</param>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void lt_set_attr_string(int attr, String value);
        #endregion

        #region For reconnect handling
        /// <summary>
        /// Define callback procedure for reconnect handling
        /// </summary>
        /// <param name="feature">actual feature name</param>
        /// <param name="pass">current client pass</param>
        /// <param name="totalAttempts">total number of reconnection attempts</param>
        /// <param name="interval">the amount (in seconds) of time until the next reconnect. And 0 if successful</param>
        public delegate void ReconnectCallbackProc(String feature,
                    int pass, int totalAttempts, int interval);

        /// <summary>
        /// Set callback for reconnection handling
        /// </summary>
        /// <param name="callbackProc">The ReconnectCallback which is called on reconnect</param>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void lt_set_reconnect_callback(ReconnectCallbackProc callbackProc);
        #endregion

        #region For data query

        /// <summary>
        /// Retrieve the complete list of features that have been
        /// included in the license.
        /// </summary>
        /// <returns>A NULL-terminated array of pointers</returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern char** lt_get_feature_list();


        /// <summary>
        /// Get the HOSTID from the loaded FLEXnet license file
        /// </summary>
        /// <returns>License HOSTID</returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern char* lt_get_hostid();


        /// <summary>
        /// Get the HOSTID of the specified feature
        /// </summary>
        /// <returns>HOSTID of the feature or NULL</returns>
        [DllImport("lmgr11.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern char* lt_get_hostid_of_feature(String feature);

        #endregion

        #endregion

        #region Wrapper functions for imported functions

        /// <summary>
        /// Creates the native job. Every other call in this class works on that job, so this has to
        /// run first. It returns the library's status code unchanged.
        /// </summary>
        public static int Initialize() {
            int rtn;
            lock (driver)
            {
                rtn = lt_new_job();
            }
            return rtn;
        }


        /// <summary>
        /// Releases the job's attributes and memory. Calls made after this no longer have a job to
        /// work with.
        /// </summary>
        public static void Free() {
            lock (driver)
            {
                lt_free_job();
            }
        }


        public static int FlexInit() {
            int rtn;
            lock (driver)
            {
                rtn = FLEXnetWrapper.lt_flexinit();
            }
            return rtn;
        }


        public static int FlexCleanup() {
            int rtn;
            lock (driver)
            {
                rtn = FLEXnetWrapper.lt_flexcleanup();
            }
            return rtn;
        }


        /// <summary>
        /// Returns zero on success and a negative LM_* code on failure. It does not throw, so the
        /// caller has to check the result.
        /// </summary>
        public static int Checkout(String feature, String version,
                                   int licenses, int flag, int group) {
            int rtn;
            lock (driver)
            {
                rtn = FLEXnetWrapper.lt_checkout(feature, version, licenses, flag, group);
            }
            return rtn;
        }


        public static void Checkin(String feature, int keepConnection) {
            lock (driver)
            {
                FLEXnetWrapper.lt_checkin(feature, keepConnection);
            }
        }


        public static int Heartbeat()
        {
            int rtn;
            lock (driver)
            {
                rtn = FLEXnetWrapper.lt_heartbeat();
            }
            return rtn;
        }


        public static int GetErrorNumber()
        {
            int rtn;
            lock (driver)
            {
                rtn = FLEXnetWrapper.lt_get_error_number();
            }
            return rtn;
        }


        /// <summary>
        /// The native string is copied into a managed String while the lock is held. A later native
        /// call could otherwise change the buffer before it is copied.
        /// </summary>
        public static String GetErrorFeature(){
            String rtn;
            lock (driver)
            {
                unsafe{
                    char* unsafeReturnString = FLEXnetWrapper.lt_get_error_feature();
                    // The pointer is declared as char* but is read as sbyte*, so the text is taken
                    // as single-byte characters up to the first zero byte, which matches the Ansi
                    // marshalling.
                    rtn = new String((sbyte*)unsafeReturnString);
                }
            }
            return rtn;
        }


        public static String GetErrorString()
        {
            String rtn;
            lock (driver)
            {
                unsafe {
                    char* unsafeReturnString = FLEXnetWrapper.lt_get_error_string();
                    rtn = new String((sbyte*)unsafeReturnString);
                }
            }
            return rtn;
        }


        public static int GetAttributeInt(int key)
        {
            int rtn;
            lock (driver)
            {
                rtn = FLEXnetWrapper.lt_get_attr_int(key);
            }
            return rtn;
        }


        public static String GetAttributeString(int key)
        {
            String rtn;
            lock (driver)
            {
                unsafe {
                    // The attribute is fetched twice, and only the pointer from the second call is
                    // copied.
                    FLEXnetWrapper.lt_get_attr_string(key);
                    char* unsafeReturnString = FLEXnetWrapper.lt_get_attr_string(key);
                    rtn = new String((sbyte*)unsafeReturnString);
                }
            }
            return rtn;
        }


        public static void SetAttribute(int key, int value)
        {
            lock (driver)
            {
                FLEXnetWrapper.lt_set_attr_int(key, value);
            }
        }


        public static void SetAttribute(int key, String value)
        {
            lock (driver)
            {
                FLEXnetWrapper.lt_set_attr_string(key, value);
            }
        }


        /// <summary>
        /// Only a function pointer for the delegate goes into the native side. The caller must keep
        /// its own reference to the delegate for as long as callbacks can arrive, or the garbage
        /// collector may collect it.
        /// </summary>
        public static void SetReconnectCallback(ReconnectCallbackProc proc)
        {
            lock (driver)
            {
                FLEXnetWrapper.lt_set_reconnect_callback(proc);
            }
        }


        /// <summary>
        /// Returns null when the library gives no list. An empty list gives an empty array.
        /// </summary>
        public static String[] GetFeatureList()
        {
            unsafe {
                char** result = null;
                // The returned array is walked under the lock too, so no other native call can
                // change or free it while it is read.
                lock (driver) {
                    try{
                        result = FLEXnetWrapper.lt_get_feature_list();
                    } catch (NullReferenceException){}

                    if (result == null) { return null; }

                    int length = 0;
                    // The array ends at the first null pointer. The count is found first so the
                    // managed array can be given its size up front.
                    for (; result[length] != null; length++) ;

                    String[] features = new String[length];
                    for (int i = 0; i < length; ++i) {
                        features[i] = new String((sbyte*)result[i]);
                    }
                    return features;
                }
            }
        }


        /// <summary>
        /// Returns null when the library reports no host id, so callers can move on to another
        /// source.
        /// </summary>
        public static String GetHostId()
        {
            unsafe {
                char* result = null;
                String hostId = null;
                lock (FLEXnetWrapper.driver) {
                    try{
                        result = FLEXnetWrapper.lt_get_hostid();
                    } catch (NullReferenceException){}
                    if (result != null) {
                        hostId = new String((sbyte*)result);
                    }
                }
                
                return hostId;
            }
        }


        /// <summary>
        /// Returns null when the feature has no host id or cannot be found.
        /// </summary>
        public static String GetHostIdOfFeature(String feature)
        {
            unsafe {
                char* result = null;
                String hostId = null;
                lock (driver) {
                    try{
                        result = FLEXnetWrapper.lt_get_hostid_of_feature(feature);
                    } catch (NullReferenceException){}
                    if (result != null) {
                        hostId = new String((sbyte*)result);
                    }
                }

                return hostId;
            }
        }
        #endregion
    }
}
