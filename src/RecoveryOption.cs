/*
 * Holds the list of recoverable file types as four fixed groups of check box entries and tracks
 * which ones are ticked. The constructor builds the groups and the jagged array all that points at
 * them. LoadDefault resets the selection, and CheckSelectItems reports whether anything is
 * selected. Because all refers to the same arrays as the named fields, a tick made through
 * all[k][i] is seen through picture, video, document or others, and the other way round.
 */
using System;

namespace RecoveRx {
    class RecoveryOption {
        /// <summary>
        /// Value type: IsChecked must be changed through the array element itself, as the loops
        /// below do. Copying an element into a local and setting IsChecked there leaves the array
        /// unchanged.
        /// </summary>
        public struct CheckBoxItem {
            public String name;
            public String caption;
            public bool IsChecked;
        }

        /// <summary>
        /// Group sizes are fixed by the constructor: 11 picture, 10 video, 7 document and 9 others
        /// entries, 37 in all.
        /// </summary>
        public CheckBoxItem[] picture;
        public CheckBoxItem[] video;
        public CheckBoxItem[] document;
        public CheckBoxItem[] others;

        /// <summary>
        /// Outer index order is 0 picture, 1 video, 2 document, 3 others.
        /// </summary>
        public CheckBoxItem[][] all;

        public RecoveryOption() {
            picture = new CheckBoxItem[11];
            // The initializers set only name and caption, so IsChecked starts false for every
            // entry. Right after construction, CheckSelectItems returns false until LoadDefault
            // runs or a caller ticks something.
            picture[0] = new CheckBoxItem { name = "bmp", caption = "BMP bitmap image" };
            picture[1] = new CheckBoxItem { name = "crw", caption = "Canon Raw picture" };
            picture[2] = new CheckBoxItem { name = "dsc", caption = "Nikon dsc" };
            picture[3] = new CheckBoxItem { name = "gif", caption = "Graphic Interchange Format" };
            picture[4] = new CheckBoxItem { name = "jpg", caption = "JPG picture" };
            picture[5] = new CheckBoxItem { name = "orf", caption = "Olympus Raw Format picture" };
            picture[6] = new CheckBoxItem { name = "png", caption = "Portable/JPEG/Multiple-Image Network Graphics" };
            picture[7] = new CheckBoxItem { name = "raf", caption = "Raw Fujifilm picture" };
            picture[8] = new CheckBoxItem { name = "raw", caption = "Contax picture RAW" };
            picture[9] = new CheckBoxItem { name = "rw2", caption = "Panasonic/Leica RAW" };
            picture[10] = new CheckBoxItem { name = "tif", caption = "Other raw file formats (tif/pef/nef/dcr/sr2/cr2)" };

            video = new CheckBoxItem[10];
            video[0] = new CheckBoxItem { name = "asf", caption = "ASF/WMA/WMV:Advanced Streaming Format" };
            video[1] = new CheckBoxItem { name = "m2ts", caption = "Blu-ray MPEG-2" };
            video[2] = new CheckBoxItem { name = "mkv", caption = "Matroska" };
            video[3] = new CheckBoxItem { name = "mov", caption = "mov/mp4/3gp/3g2/jp2" };
            video[4] = new CheckBoxItem { name = "mpg", caption = "Moving Picture Experts Group video" };
            video[5] = new CheckBoxItem { name = "riff", caption = "RIFF audio/video: wav, cdr, avi" };
            video[6] = new CheckBoxItem { name = "swf", caption = "Macromedia Flash" };
            video[7] = new CheckBoxItem { name = "TiVo", caption = "TiVo video record" };
            video[8] = new CheckBoxItem { name = "ts", caption = "MPEG transport stream (TS)" };
            video[9] = new CheckBoxItem { name = "wtv", caption = "Windows Media Center TV" };

            document = new CheckBoxItem[7];
            document[0] = new CheckBoxItem { name = "cwk", caption = "AppleWorks" };
            document[1] = new CheckBoxItem { name = "doc", caption = "Microsoft Office Document (doc/xls/ppt/vsd)" };
            document[2] = new CheckBoxItem { name = "docx", caption = "MSOffice 2007 Document (docx/xlsx/pptx)" };
            document[3] = new CheckBoxItem { name = "pdf", caption = "Portable Document Format, Adobe Illustrator" };
            // psb and psd share a caption, as do ra and rm in others, so name rather than caption
            // tells entries apart.
            document[4] = new CheckBoxItem { name = "psb", caption = "Adobe Photoshop Image" };
            document[5] = new CheckBoxItem { name = "psd", caption = "Adobe Photoshop Image" };
            document[6] = new CheckBoxItem { name = "tx?", caption = "Text files with header: rtf,xml,xhtml,mbox/imm,pm,ram,reg,sh,slk,stp,jad,url" };

            others = new CheckBoxItem[9];
            others[0] = new CheckBoxItem { name = "aif", caption = "Audio Interchange File Format" };
            others[1] = new CheckBoxItem { name = "fcp", caption = "Final Cut Pro" };
            others[2] = new CheckBoxItem { name = "iso", caption = "ISO" };
            others[3] = new CheckBoxItem { name = "itu", caption = "iTunes" };
            others[4] = new CheckBoxItem { name = "mid", caption = "MIDI Musical Instrument Digital Interface" };
            others[5] = new CheckBoxItem { name = "mp3", caption = "MP3 audio (MPEG ADTS, layer III, v1)" };
            others[6] = new CheckBoxItem { name = "ogg", caption = "OGG audio" };
            others[7] = new CheckBoxItem { name = "ra", caption = "Real Audio" };
            others[8] = new CheckBoxItem { name = "rm", caption = "Real Audio" };

            // Built after the four groups so it holds the filled arrays. If a group field is later
            // given a new array, all keeps pointing at the old one.
            all = new CheckBoxItem[4][];
            all[0] = picture;
            all[1] = video;
            all[2] = document;
            all[3] = others;
        }

        /// <summary>
        /// Overwrites any earlier selection: all 11 picture entries become checked and every video,
        /// document and others entry is cleared. Afterwards 11 of the 37 flags are true.
        /// </summary>
        public void LoadDefault() {
            for (int i = 0; i < picture.Length; i++)
                picture[i].IsChecked = true;
            for (int i = 0; i < video.Length; i++)
                video[i].IsChecked = false;
            for (int i = 0; i < document.Length; i++)
                document[i].IsChecked = false;
            for (int i = 0; i < others.Length; i++)
                others[i].IsChecked = false;
        }

        /// <summary>
        /// ORs every IsChecked flag across the four groups without stopping early, returning true
        /// if at least one entry is selected. For example, after LoadDefault, picture[0] alone
        /// makes the result true; with all 37 flags false it stays false.
        /// </summary>
        public bool CheckSelectItems() {
            bool ret=false;

            for(int i=0;i<picture.Length;i++)
                ret|=picture[i].IsChecked;

            for(int i=0;i<video.Length;i++)
                ret|=video[i].IsChecked;

            for(int i=0;i<document.Length;i++)
                ret|=document[i].IsChecked;

            for(int i=0;i<others.Length;i++)
                ret|=others[i].IsChecked;

            return ret;
        }
    }
}
