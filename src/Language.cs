/*
 * Gathers the program's user-facing text into one object. The constructor reads each entry once
 * from the resource class in RecoveRx.Resources.language and stores it in a public string field,
 * so callers read plain fields instead of going back to the resource class. Fields are grouped by
 * prefix (Main_, Rec_, For_, Lock_). Each instance keeps the strings it read when it was built, so
 * a later change in what the resource class returns only shows up in a newly constructed Language.
 */
using RecoveRx.Resources.language;

namespace RecoveRx {
    /// <summary>
    /// Plain holder of strings with no methods beyond the constructor; every field is public and
    /// writable, so any caller can overwrite a text after construction.
    /// </summary>
    class Language {
        /// <summary>
        /// Main_ group: each field is filled from one resource entry in the constructor, in the
        /// same order as declared here.
        /// </summary>
        public string Main_about;
        public string Main_open;
        public string Main_warning;
        public string Main_restartRec;
        public string Main_recovery;
        public string Main_format;
        public string Main_lockSD;
        public string Main_appname;
        public string Main_version;
        public string Main_copyright1;
        public string Main_copyright2;
        public string Main_close;

        /// <summary>
        /// Rec_ group, filled from resource entries in the constructor. Rec_step1Msg through
        /// Rec_step3Msg take three numbered messages in order.
        /// </summary>
        public string Rec_result;
        public string Rec_start;
        public string Rec_stop;
        public string Rec_exit;
        public string Rec_restart;
        public string Rec_prepare;
        public string Rec_save;
        public string Rec_step1Msg;
        public string Rec_step2Msg;
        public string Rec_step3Msg;
        public string Rec_next;
        public string Rec_back;
        public string Rec_photo;
        public string Rec_video;
        public string Rec_document;
        public string Rec_others;
        public string Rec_selectAll;
        public string Rec_clearAll;
        public string Rec_selectDefault;
        public string Rec_savePathMsg;
        public string Rec_savePathError;
        public string Rec_fileTypeError;
        public string Rec_parName;
        public string Rec_elapTime;
        public string Rec_estiTime;
        public string Rec_savePath;
        public string Rec_browse;
        public string Rec_fileTypes;

        /// <summary>
        /// For_ group. For_title and For_format read the same resource entry, and so does
        /// Main_format, so the three always hold equal text.
        /// </summary>
        public string For_title;
        public string For_selectDisk;
        public string For_success;
        public string For_fail;
        public string For_reinsert;
        public string For_labelErr;
        public string For_disk;
        public string For_size;
        public string For_label;
        public string For_opt;
        public string For_com;
        public string For_format;
        public string For_fastInfo;
        public string For_completeInfo;

        /// <summary>
        /// Lock_ group. Lock_ComPWOk is the only field in the class not taken from the resource
        /// class.
        /// </summary>
        public string Lock_cardIn;
        public string Lock_blockCF;
        public string Lock_PW2Unlock;
        public string Lock_PW2Lock;
        public string Lock_oneCard;
        public string Lock_RDF8;
        public string Lock_lockErr;
        public string Lock_unlockErr;
        public string Lock_insertPW;
        public string Lock_insertComPW;
        public string Lock_ComPWOk;
        public string Lock_insertLength;
        public string Lock_insertNotMatch;
        public string Lock_PWLimit;
        public string Lock_PW;
        public string Lock_ComPW;
        public string Lock_unlock;

        //建構子
        public Language() {
            // Both the fully qualified RecoveRx.Resources.language.Resources form and the shorter
            // Resources.language.Resources form name the same class. Inside namespace RecoveRx,
            // the leading Resources resolves to the RecoveRx.Resources namespace, so the two
            // spellings are interchangeable.
            Main_about = RecoveRx.Resources.language.Resources.About;
            Main_warning = RecoveRx.Resources.language.Resources.Warning;
            Main_open = Resources.language.Resources.msg_recoverx_is_open;
            Main_restartRec = Resources.language.Resources.msg_close_program_automatically;
            Main_recovery = Resources.language.Resources.recover;
            Main_format = RecoveRx.Resources.language.Resources.Format;
            Main_lockSD = Resources.language.Resources.sd_lock;
            Main_appname = Resources.language.Resources.appname;
            Main_version = Resources.language.Resources.Version;
            Main_copyright1 = Resources.language.Resources.copyright_text1;
            Main_copyright2 = Resources.language.Resources.copyright_text2;
            Main_close = Resources.language.Resources.close;

            // Several Rec_ fields read entries whose names differ from the field name, for example
            // Rec_back reads previous and Rec_browse reads choose; follow the right-hand side when
            // tracing which text a field holds.
            Rec_result = Resources.language.Resources.recovery_result;
            Rec_start = RecoveRx.Resources.language.Resources.Start;
            Rec_stop = Resources.language.Resources.stop_recovering;
            Rec_exit = Resources.language.Resources.exit;
            Rec_restart = Resources.language.Resources.restart;
            Rec_prepare = Resources.language.Resources.preparing;
            Rec_save = Resources.language.Resources.msg_select_saved_path;
            Rec_step1Msg = Resources.language.Resources.msg_step1_select_drive_to_recovery;
            Rec_step2Msg = Resources.language.Resources.msg_step2_select_path_to_save;
            Rec_step3Msg = Resources.language.Resources.msg_recovering;
            Rec_next = RecoveRx.Resources.language.Resources.Next;
            Rec_back = Resources.language.Resources.previous;
            Rec_photo = RecoveRx.Resources.language.Resources.Photo;
            Rec_video = RecoveRx.Resources.language.Resources.Video;
            Rec_document = RecoveRx.Resources.language.Resources.document;
            Rec_others = RecoveRx.Resources.language.Resources.Others;
            Rec_selectAll = Resources.language.Resources.select_all;
            Rec_clearAll = Resources.language.Resources.clear_all;
            Rec_selectDefault = RecoveRx.Resources.language.Resources.Default;
            Rec_savePathMsg = Resources.language.Resources.msg_not_the_same_device_to_store;
            Rec_savePathError = Resources.language.Resources.msg_recovery_path_illegal;
            Rec_fileTypeError = Resources.language.Resources.msg_not_select_file_to_recovery;
            Rec_parName = Resources.language.Resources.partition_name;
            Rec_elapTime = Resources.language.Resources.elapsed_time;
            Rec_estiTime = Resources.language.Resources.estimated_time_left;
            Rec_savePath = Resources.language.Resources.saved_path;
            Rec_browse = Resources.language.Resources.choose;
            Rec_fileTypes = Resources.language.Resources.recovery_file_types;
            
            // Format is read three times, into Main_format, For_title and For_format, so changing
            // that one resource entry changes all three fields.
            For_title = Resources.language.Resources.Format;
            For_selectDisk = Resources.language.Resources.msg_select_a_partition;
            For_success = Resources.language.Resources.msg_format_success;
            For_fail = Resources.language.Resources.msg_format_fail;
            For_reinsert = Resources.language.Resources.msg_reinsert_card;
            // For_labelErr and Lock_PWLimit below both take msg_alphabetic_only, so they hold the
            // same text.
            For_labelErr = Resources.language.Resources.msg_alphabetic_only;
            For_disk = Resources.language.Resources.disk;
            For_size = Resources.language.Resources.card_capacity;
            For_label = Resources.language.Resources.label;
            For_opt = Resources.language.Resources.Fast_Format;
            For_com = Resources.language.Resources.complete_format;
            For_format = Resources.language.Resources.Format;
            For_fastInfo = Resources.language.Resources.Fast_Format_Info;
            For_completeInfo = Resources.language.Resources.Complete_Format_Info;

            Lock_cardIn = Resources.language.Resources.msg_insert_memory_card;
            Lock_blockCF = Resources.language.Resources.msg_CF_not_support_security_feature;
            Lock_PW2Unlock = Resources.language.Resources.msg_enter_pwd_to_unlock;
            Lock_PW2Lock = Resources.language.Resources.msg_enter_pwd_to_lock;
            Lock_oneCard = Resources.language.Resources.msg_please_keep_one_card;
            Lock_RDF8 = Resources.language.Resources.msg_please_connect_rdf8;
            Lock_lockErr = Resources.language.Resources.msg_lock_card_fail;
            Lock_unlockErr = Resources.language.Resources.msg_unlock_card_fail;
            Lock_insertPW = Resources.language.Resources.msg_enter_password;
            Lock_insertComPW = Resources.language.Resources.msg_confirm_password_again;
            // A literal is assigned here, so this text stays the same whatever the resource class
            // returns for other entries.
            Lock_ComPWOk = "Password Correct.";
            Lock_insertLength = Resources.language.Resources.msg_pwd_length_between;
            Lock_insertNotMatch = Resources.language.Resources.msg_password_not_match;
            // Same resource entry as For_labelErr above; editing that entry affects both the label
            // check text and the password limit text.
            Lock_PWLimit = Resources.language.Resources.msg_alphabetic_only;
            Lock_PW = Resources.language.Resources.Password;
            Lock_ComPW = Resources.language.Resources.confirm_password;
            // Last assignment; any field added to the class stays null unless it is also assigned
            // in this constructor.
            Lock_unlock = Resources.language.Resources.unlock;
        }
    }
}
