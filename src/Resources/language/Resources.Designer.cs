namespace RecoveRx.Resources.language {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RecoveRx.Resources.language.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }

		
		public static string appname {
            get {
                return ResourceManager.GetString("appname", resourceCulture);
            }
        }
        
        public static string Capacity {
            get {
                return ResourceManager.GetString("Capacity", resourceCulture);
            }
        }

        
        public static string card_capacity {
            get {
                return ResourceManager.GetString("card_capacity", resourceCulture);
            }
        }
        
        public static string choose {
            get {
                return ResourceManager.GetString("choose", resourceCulture);
            }
        }
        
        public static string clear_all {
            get {
                return ResourceManager.GetString("clear_all", resourceCulture);
            }
        }
        
        public static string close {
            get {
                return ResourceManager.GetString("close", resourceCulture);
            }
        }
        
        public static string complete_format {
            get {
                return ResourceManager.GetString("complete_format", resourceCulture);
            }
        }
        
        public static string confirm_password {
            get {
                return ResourceManager.GetString("confirm_password", resourceCulture);
            }
        }
        
        public static string copyright_text1 {
            get {
                return ResourceManager.GetString("copyright_text1", resourceCulture);
            }
        }
        
        public static string copyright_text2 {
            get {
                return ResourceManager.GetString("copyright_text2", resourceCulture);
            }
        }
        
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        public static string description {
            get {
                return ResourceManager.GetString("description", resourceCulture);
            }
        }
        
        public static string deselect_all {
            get {
                return ResourceManager.GetString("deselect_all", resourceCulture);
            }
        }
        
        public static string disk {
            get {
                return ResourceManager.GetString("disk", resourceCulture);
            }
        }
        
        public static string document {
            get {
                return ResourceManager.GetString("document", resourceCulture);
            }
        }
        
        public static string elapsed_time {
            get {
                return ResourceManager.GetString("elapsed_time", resourceCulture);
            }
        }
        
        public static string enter_password {
            get {
                return ResourceManager.GetString("enter_password", resourceCulture);
            }
        }
        
        public static string estimated_time_left {
            get {
                return ResourceManager.GetString("estimated_time_left", resourceCulture);
            }
        }
        
        public static string exit {
            get {
                return ResourceManager.GetString("exit", resourceCulture);
            }
        }
        
        public static string Fast_Format {
            get {
                return ResourceManager.GetString("Fast_Format", resourceCulture);
            }
        }
        
        public static string file_category {
            get {
                return ResourceManager.GetString("file_category", resourceCulture);
            }
        }

        
        public static string file_found {
            get {
                return ResourceManager.GetString("file_found", resourceCulture);
            }
        }
        
        public static string file_types {
            get {
                return ResourceManager.GetString("file_types", resourceCulture);
            }
        }
        
        public static string files_recovered {
            get {
                return ResourceManager.GetString("files_recovered", resourceCulture);
            }
        }
        
        public static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        public static string get_started {
            get {
                return ResourceManager.GetString("get_started", resourceCulture);
            }
        }
        
        public static string incorrect_password {
            get {
                return ResourceManager.GetString("incorrect_password", resourceCulture);
            }
        }
        
        public static string label {
            get {
                return ResourceManager.GetString("label", resourceCulture);
            }
        }
        
        public static string locoLocaleCode {
            get {
                return ResourceManager.GetString("locoLocaleCode", resourceCulture);
            }
        }
        
        public static string locoLocaleName {
            get {
                return ResourceManager.GetString("locoLocaleName", resourceCulture);
            }
        }
        
        public static string msg_alphabetic_only {
            get {
                return ResourceManager.GetString("msg_alphabetic_only", resourceCulture);
            }
        }
        
        public static string msg_CF_not_support_security_feature {
            get {
                return ResourceManager.GetString("msg_CF_not_support_security_feature", resourceCulture);
            }
        }
        
        public static string msg_close_program_automatically {
            get {
                return ResourceManager.GetString("msg_close_program_automatically", resourceCulture);
            }
        }
        
        public static string msg_confirm_password_again {
            get {
                return ResourceManager.GetString("msg_confirm_password_again", resourceCulture);
            }
        }
        
        public static string msg_confirm_stop_recovering {
            get {
                return ResourceManager.GetString("msg_confirm_stop_recovering", resourceCulture);
            }
        }
        
        public static string msg_enter_label_name {
            get {
                return ResourceManager.GetString("msg_enter_label_name", resourceCulture);
            }
        }
        
        public static string msg_enter_password {
            get {
                return ResourceManager.GetString("msg_enter_password", resourceCulture);
            }
        }
        
        public static string msg_enter_pwd_to_lock {
            get {
                return ResourceManager.GetString("msg_enter_pwd_to_lock", resourceCulture);
            }
        }
        
        public static string msg_enter_pwd_to_unlock {
            get {
                return ResourceManager.GetString("msg_enter_pwd_to_unlock", resourceCulture);
            }
        }
        
        public static string msg_format_confirm {
            get {
                return ResourceManager.GetString("msg_format_confirm", resourceCulture);
            }
        }
        
        public static string msg_format_fail {
            get {
                return ResourceManager.GetString("msg_format_fail", resourceCulture);
            }
        }
        
        public static string msg_format_success {
            get {
                return ResourceManager.GetString("msg_format_success", resourceCulture);
            }
        }
        
        public static string msg_insert_memory_card {
            get {
                return ResourceManager.GetString("msg_insert_memory_card", resourceCulture);
            }
        }
        
        public static string msg_lock_card_fail {
            get {
                return ResourceManager.GetString("msg_lock_card_fail", resourceCulture);
            }
        }
        
        public static string msg_no_task_now {
            get {
                return ResourceManager.GetString("msg_no_task_now", resourceCulture);
            }
        }
        
        public static string msg_not_select_file_to_recovery {
            get {
                return ResourceManager.GetString("msg_not_select_file_to_recovery", resourceCulture);
            }
        }
        
        public static string msg_not_the_same_device_to_store {
            get {
                return ResourceManager.GetString("msg_not_the_same_device_to_store", resourceCulture);
            }
        }
        
        public static string msg_password_not_match {
            get {
                return ResourceManager.GetString("msg_password_not_match", resourceCulture);
            }
        }
        
        public static string msg_please_connect_rdf8 {
            get {
                return ResourceManager.GetString("msg_please_connect_rdf8", resourceCulture);
            }
        }
        
        public static string msg_please_keep_one_card {
            get {
                return ResourceManager.GetString("msg_please_keep_one_card", resourceCulture);
            }
        }
        
        public static string msg_pwd_length_between {
            get {
                return ResourceManager.GetString("msg_pwd_length_between", resourceCulture);
            }
        }
        
        public static string msg_recovering {
            get {
                return ResourceManager.GetString("msg_recovering", resourceCulture);
            }
        }
        
        public static string msg_recoverx_is_open {
            get {
                return ResourceManager.GetString("msg_recoverx_is_open", resourceCulture);
            }
        }
        
        public static string msg_recovery_path_illegal {
            get {
                return ResourceManager.GetString("msg_recovery_path_illegal", resourceCulture);
            }
        }
        
        public static string msg_reinsert_card {
            get {
                return ResourceManager.GetString("msg_reinsert_card", resourceCulture);
            }
        }
        
        public static string msg_select_a_disk {
            get {
                return ResourceManager.GetString("msg_select_a_disk", resourceCulture);
            }
        }
        
        public static string msg_select_a_partition {
            get {
                return ResourceManager.GetString("msg_select_a_partition", resourceCulture);
            }
        }
        
        public static string msg_select_another_device {
            get {
                return ResourceManager.GetString("msg_select_another_device", resourceCulture);
            }
        }
        
        public static string msg_select_saved_path {
            get {
                return ResourceManager.GetString("msg_select_saved_path", resourceCulture);
            }
        }
        
        public static string msg_step1_select_drive_to_recovery {
            get {
                return ResourceManager.GetString("msg_step1_select_drive_to_recovery", resourceCulture);
            }
        }
        
        public static string msg_step2_select_path_to_save {
            get {
                return ResourceManager.GetString("msg_step2_select_path_to_save", resourceCulture);
            }
        }
        
        public static string msg_unlock_card_fail {
            get {
                return ResourceManager.GetString("msg_unlock_card_fail", resourceCulture);
            }
        }
        
        public static string Music {
            get {
                return ResourceManager.GetString("Music", resourceCulture);
            }
        }
        
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        public static string OFF {
            get {
                return ResourceManager.GetString("OFF", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string open_recoverx {
            get {
                return ResourceManager.GetString("open_recoverx", resourceCulture);
            }
        }
        
        public static string optimized_format {
            get {
                return ResourceManager.GetString("optimized_format", resourceCulture);
            }
        }
        
        public static string Others {
            get {
                return ResourceManager.GetString("Others", resourceCulture);
            }
        }
        
        public static string partition_name {
            get {
                return ResourceManager.GetString("partition_name", resourceCulture);
            }
        }
        
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        public static string path {
            get {
                return ResourceManager.GetString("path", resourceCulture);
            }
        }
        
        public static string Photo {
            get {
                return ResourceManager.GetString("Photo", resourceCulture);
            }
        }
        
        public static string preparing {
            get {
                return ResourceManager.GetString("preparing", resourceCulture);
            }
        }
        
        public static string previous {
            get {
                return ResourceManager.GetString("previous", resourceCulture);
            }
        }
        
        public static string progress {
            get {
                return ResourceManager.GetString("progress", resourceCulture);
            }
        }
        
        public static string reading_sector {
            get {
                return ResourceManager.GetString("reading_sector", resourceCulture);
            }
        }
        
        public static string recover {
            get {
                return ResourceManager.GetString("recover", resourceCulture);
            }
        }
        
        public static string recovering {
            get {
                return ResourceManager.GetString("recovering", resourceCulture);
            }
        }
        
        public static string recovery_file_types {
            get {
                return ResourceManager.GetString("recovery_file_types", resourceCulture);
            }
        }
        
        public static string recovery_finished {
            get {
                return ResourceManager.GetString("recovery_finished", resourceCulture);
            }
        }
        
        public static string recovery_result {
            get {
                return ResourceManager.GetString("recovery_result", resourceCulture);
            }
        }
        
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        public static string restart {
            get {
                return ResourceManager.GetString("restart", resourceCulture);
            }
        }
        
        public static string saved_path {
            get {
                return ResourceManager.GetString("saved_path", resourceCulture);
            }
        }
        
        public static string saving_path {
            get {
                return ResourceManager.GetString("saving_path", resourceCulture);
            }
        }
        
        public static string scanning_path {
            get {
                return ResourceManager.GetString("scanning_path", resourceCulture);
            }
        }
        
        public static string sd_lock {
            get {
                return ResourceManager.GetString("sd_lock", resourceCulture);
            }
        }

		
        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        
		public static string select_all {
            get {
                return ResourceManager.GetString("select_all", resourceCulture);
            }
        }
		
		
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        public static string step {
            get {
                return ResourceManager.GetString("step", resourceCulture);
            }
        }
        
        public static string Stop {
            get {
                return ResourceManager.GetString("Stop", resourceCulture);
            }
        }
        
        public static string stop_recovering {
            get {
                return ResourceManager.GetString("stop_recovering", resourceCulture);
            }
        }
        
        public static string terms_of_use {
            get {
                return ResourceManager.GetString("terms_of_use", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string unlock {
            get {
                return ResourceManager.GetString("unlock", resourceCulture);
            }
        }
        
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        public static string Video {
            get {
                return ResourceManager.GetString("Video", resourceCulture);
            }
        }
        
        public static string volume_name {
            get {
                return ResourceManager.GetString("volume_name", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
         public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string Fast_Format_Info {
            get {
                return ResourceManager.GetString("Fast_Format_Info", resourceCulture);
            }
        }
        
        public static string Complete_Format_Info {
            get {
                return ResourceManager.GetString("Complete_Format_Info", resourceCulture);
            }
        }
        
        public static string File_System {
            get {
                return ResourceManager.GetString("File_System", resourceCulture);
            }
        }
    }
}
