/*
 * Supplies the localized text for the installer and uninstaller screens and keeps the chosen UI
 * language in a per-user config file. All lookups go through the single static CurrentLang: T
 * reads it, TryLoadSavedLang sets it from config.json at startup, and the language menu sets it
 * when the user picks a row. SaveConfigPreferences writes "lang" and "active_ide" back into that
 * same config.json. It edits the file as text with regular expressions, not with a JSON parser, so
 * other fields and layout mostly survive. After a pick, the menu saves the choice, closes, and
 * calls the caller's callback so the screen can re-read its strings through T.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace SelnoLio
{
    /// <summary>
    /// A static holder with no instances. Its only mutable state is CurrentLang, which is visible
    /// to every caller in the process. The tables are filled once by the static initializers and
    /// are only read afterwards.
    /// </summary>
    internal static class I18n
    {
        /// <summary>
        /// The language code that T tries first. It starts as "en", which is also T's fallback
        /// table. The field is public, so any string can be written to it. The paths in this class
        /// assign only codes that exist in Strings: TryLoadSavedLang checks with ContainsKey, and
        /// the menu uses SupportedLangs entries. T passes this value straight to
        /// Dictionary.TryGetValue, which throws ArgumentNullException for a null key, so it must
        /// not be set to null.
        /// </summary>
        public static string CurrentLang = "en";

        /// <summary>
        /// The array order is the row order of the language menu. Each of the seven codes listed
        /// here has a table in Strings and a display name in LangNames. To add a language, put it
        /// in all three places, or the menu will show the raw code and T will fall back to English.
        /// </summary>
        public static readonly string[] SupportedLangs = new string[] { "en", "vi", "fr", "de", "ja", "ko", "zh" };
        /// <summary>
        /// Display names written in each language's own script. They are shown as the left-hand
        /// label of each menu row.
        /// </summary>
        private static readonly Dictionary<string, string> LangNames = new Dictionary<string, string>() {
            { "en", "English" }, { "vi", "Tiếng Việt" }, { "fr", "Français" }, { "de", "Deutsch" }, { "ja", "日本語" }, { "ko", "한국어" }, { "zh", "简体中文" }
        };

        /// <summary>
        /// Returns the display name for a known code and echoes the code itself otherwise. For
        /// example, "ja" gives its native name, while an unlisted "pt" comes back as "pt". A null
        /// code throws, because Dictionary.TryGetValue rejects null keys.
        /// </summary>
        public static string GetLangName(string code)
        {
            // Receives the TryGetValue result; it stays null when the code is not found.
            string name;
            return LangNames.TryGetValue(code, out name) ? name : code;
        }

        /// <summary>
        /// Maps a language code to its own key→text table. Keys ending in _t and _d pair a section
        /// title with its body text. Keys ending in _prefix are fragments that callers join with
        /// more text. Some of those end in ": " and some in ":" with no space, so the spacing comes
        /// from whatever the caller appends. A "\\" inside these literals becomes a single
        /// backslash in the shown path. A key missing from a non-English table is not an error,
        /// because T falls back to "en".
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Strings = new Dictionary<string, Dictionary<string, string>>() {
            {"en", new Dictionary<string, string>() {
                {"installer_title", "SolmeTor Installer"}, {"uninstaller_title", "SolmeTor Uninstaller"}, {"win_title_install", "SolmeTor v1.1.17"}, {"hero_subtitle", "No Python Required · Ready to Run"},
                {"dir_label", "Installation Directory"}, {"proj_dir_label", "Project Directory"}, {"proj_dir_hint", "SolmeTor"}, {"btn_browse", "Browse..."}, {"opt_shortcut", "Create desktop shortcut for SolmeTor"}, {"opt_launch", "Launch SolmeTor immediately after install"},
                {"badge_ready", "Ready"}, {"badge_prep", "Preparing"}, {"badge_extract", "Extracting"}, {"badge_finalize", "Finalizing"}, {"badge_installing", "Installing"}, {"badge_complete", "Complete"}, {"badge_error", "Error"}, {"badge_uninstalling", "Uninstalling"}, {"badge_cleanup", "Cleanup"},
                {"status_ready", "Ready to install on your computer."}, {"foot_info", "Windows 64-bit"}, {"btn_close", "Close"}, {"btn_install", "Install Now"}, {"btn_installing", "Installing..."}, {"btn_finish", "Finish"}, {"btn_retry", "Retry"}, {"btn_cancel", "Cancel"},
                {"step_kill", "Stopping existing processes (if any)..."}, {"step_prep", "Preparing binary package..."}, {"step_extract", "Extracting SolmeTor Server..."}, {"step_extracting_prefix", "Extracting"}, {"step_shortcuts", "Creating shortcuts and registering with Windows..."}, {"step_provision_agent", "Preparing SolmeTor workspace and Agent bridge..."}, {"step_done", "SolmeTor installation complete!"},
                {"hero_deploy", "Deploying SolmeTor binaries..."}, {"hero_done", "SolmeTor is ready to run on your computer."}, {"step_fail", "Installation failed."}, {"hero_fail", "An error occurred during installation."}, {"err_missing_payload", "Missing payload.zip in installer package."}, {"err_install_prefix", "SolmeTor installation error:"},
                {"msg_invalid_dir", "Please choose a valid installation directory."}, {"msg_dialog_browse", "Select installation directory for SolmeTor"}, {"msg_dialog_proj_browse", "Select project directory for SolmeTor"}, {"msg_invalid_proj_dir", "Please choose a valid project directory."},
                {"agent_label", "AI Agent Integration (IDE & CLI)"}, {"agent_scanning", "Scanning PC..."}, {"agent_scan_done", "Agents detected"}, {"agent_none", "No agent found"}, {"agent_skip", "Skip"}, {"agent_wip_tag", "In development"}, {"agent_wip_note", "For unsupported agents, you can ask the agent directly to connect."},
                {"msg_reinstall_title", "SolmeTor is Already Installed"}, {"msg_reinstall_keep_badge", "100% Data Safe · ~/.solmetor_standalone preserved"}, {"msg_reinstall_confirm", "Reinstalling or upgrading will only update application binaries. All settings, chat history, API keys, and pairing data (~/.solmetor_standalone) are completely preserved."}, {"btn_reinstall_confirm", "Upgrade / Reinstall"}, {"shortcut_uninstall", "Uninstall SolmeTor.lnk"},
                {"uni_win_title", "Uninstall SolmeTor v1.1.17"}, {"uni_title", "Uninstall SolmeTor"}, {"uni_sub", "Stop processes, delete shortcuts and remove application files."}, {"uni_remove_data", "Also remove settings & user data (~/.solmetor_standalone)"}, {"uni_remove_workspace", "Also delete SolmeTor workspace folder (Documents\\solmetor)"}, {"uni_btn_uninstall", "Uninstall"}, {"uni_btn_uninstalling", "Uninstalling..."}, {"uni_status_ready", "Click Uninstall to begin."},
                {"uni_step_kill", "Stopping SolmeTor Server processes..."}, {"uni_step_shortcuts", "Removing shortcuts and Windows registry entries..."}, {"uni_step_files", "Removing SolmeTor application files..."}, {"uni_deleting_prefix", "Deleting"}, {"uni_step_data", "Cleaning personal data (~/.solmetor_standalone)..."}, {"uni_step_workspace", "Removing SolmeTor workspace folder..."}, {"uni_done", "SolmeTor has been completely uninstalled!"}, {"uni_err_prefix", "Uninstallation error: "},
                {"consent_agree", "I have read and accept the Security Terms and Privacy Policy"}, {"legal_open_web", "Open in browser"},
                {"sec_btn", "Security Terms"}, {"sec_title", "Security Terms"},
                {"sec_1_t", "1. Local Execution & Transport Encryption"}, {"sec_1_d", "Speech recognition, voice synthesis, and desktop control execute locally on the host computer. Client-host traffic over LAN, Tailscale, or Pro/Premium Relay uses X-Dani-Token authentication and AES-256-GCM end-to-end encryption."},
                {"sec_2_t", "2. Device Access Control & Device Lock"}, {"sec_2_d", "Pairing QR codes and access tokens authorize host control. Pro and Premium plans support multi-device management; Premium provides hardware-fingerprint Device Lock and immediate HTTP 403 revocation."},
                {"sec_3_t", "3. OS Automation & User Liability"}, {"sec_3_d", "Desktop automation, media capture, file access, and third-party API requests run under local OS permissions. The user is solely responsible for commands issued, credentials supplied, and resulting system actions."},
                {"priv_btn", "Privacy Policy"}, {"priv_title", "Privacy Policy"},
                {"priv_1_t", "1. Free Tier (Local-First, No Login)"}, {"priv_1_d", "The Free tier operates locally without account registration, telemetry, or data resale. Voice audio, video uploads, and screen captures are processed and retained solely on local storage. To keep Web & App UI Playbooks accurate, SolmeTor automatically syncs strictly anonymized, PII-scrubbed UI control maps (public domain/app name and button labels only — zero personal data) with playbook-sync.example."},
                {"priv_2_t", "2. Pro & Premium Tiers (Optional Sync & Billing)"}, {"priv_2_d", "Account registration is optional and stores salted PBKDF2 password hashes, tier status, and device records. Relay payloads remain AES-256-GCM encrypted; billing uses App Store, Google Play, PayPal, or signed keys without storing card data."},
                {"priv_3_t", "3. Local Storage & Data Control"}, {"priv_3_d", "Configuration, pairing keys, and session logs are stored locally under ~/.solmetor_standalone and browser localStorage, and may be rotated or removed at any time."}
            }},
            {"vi", new Dictionary<string, string>() {
                {"installer_title", "SolmeTor Installer"}, {"uninstaller_title", "SolmeTor Uninstaller"}, {"win_title_install", "SolmeTor v1.1.17"}, {"hero_subtitle", "Không cần Python · Sẵn sàng khởi chạy"},
                {"dir_label", "Thư mục cài đặt"}, {"proj_dir_label", "Thư mục dự án"}, {"proj_dir_hint", "SolmeTor"}, {"btn_browse", "Chọn..."}, {"opt_shortcut", "Tạo lối tắt SolmeTor trên Desktop"}, {"opt_launch", "Khởi chạy SolmeTor ngay sau khi cài"},
                {"badge_ready", "Sẵn sàng"}, {"badge_prep", "Chuẩn bị"}, {"badge_extract", "Giải nén"}, {"badge_finalize", "Hoàn thiện"}, {"badge_installing", "Đang cài"}, {"badge_complete", "Hoàn tất"}, {"badge_error", "Lỗi"}, {"badge_uninstalling", "Đang gỡ"}, {"badge_cleanup", "Dọn dẹp"},
                {"status_ready", "Sẵn sàng cài đặt vào máy tính của bạn."}, {"foot_info", "Windows 64-bit"}, {"btn_close", "Đóng"}, {"btn_install", "Cài đặt ngay"}, {"btn_installing", "Đang cài đặt..."}, {"btn_finish", "Hoàn tất"}, {"btn_retry", "Thử lại"}, {"btn_cancel", "Hủy"},
                {"step_kill", "Đang dừng tiến trình cũ (nếu có)..."}, {"step_prep", "Đang chuẩn bị gói cài đặt nhị phân..."}, {"step_extract", "Đang giải nén tệp thực thi SolmeTor Server..."}, {"step_extracting_prefix", "Đang giải nén"}, {"step_shortcuts", "Đang tạo lối tắt, trình gỡ cài đặt và đăng ký Windows..."}, {"step_provision_agent", "Đang khởi tạo workspace SolmeTor và cấu hình Agent..."}, {"step_done", "Cài đặt SolmeTor hoàn tất!"},
                {"hero_deploy", "Đang triển khai tệp thực thi SolmeTor..."}, {"hero_done", "SolmeTor đã sẵn sàng hoạt động trên máy tính của bạn."}, {"step_fail", "Cài đặt thất bại."}, {"hero_fail", "Đã xảy ra lỗi trong quá trình cài đặt."}, {"err_missing_payload", "Thiếu dữ liệu payload.zip trong bộ cài."}, {"err_install_prefix", "Lỗi cài đặt SolmeTor:"},
                {"msg_invalid_dir", "Vui lòng chọn thư mục cài đặt hợp lệ."}, {"msg_dialog_browse", "Chọn thư mục cài đặt SolmeTor"}, {"msg_dialog_proj_browse", "Chọn thư mục dự án cho SolmeTor"}, {"msg_invalid_proj_dir", "Vui lòng chọn thư mục dự án hợp lệ."},
                {"agent_label", "Kết nối AI Agent (IDE & CLI)"}, {"agent_scanning", "Đang quét máy..."}, {"agent_scan_done", "Đã phát hiện Agent"}, {"agent_none", "Chưa thấy Agent"}, {"agent_skip", "Bỏ qua"}, {"agent_wip_tag", "Chưa phát triển xong"}, {"agent_wip_note", "Với những agent chưa được hỗ trợ, bạn có thể bảo trực tiếp với agent để kết nối."},
                {"msg_reinstall_title", "Máy tính đã cài đặt SolmeTor"}, {"msg_reinstall_keep_badge", "An toàn dữ liệu 100% · Giữ nguyên ~/.solmetor_standalone"}, {"msg_reinstall_confirm", "Việc cài lại hoặc nâng cấp chỉ cập nhật tệp chương trình. Toàn bộ cấu hình, lịch sử trò chuyện, API key và dữ liệu ghép đôi (~/.solmetor_standalone) sẽ được giữ nguyên hoàn toàn."}, {"btn_reinstall_confirm", "Cài lại & Giữ dữ liệu"}, {"shortcut_uninstall", "Gỡ cài đặt SolmeTor.lnk"},
                {"uni_win_title", "Gỡ cài đặt SolmeTor v1.1.17"}, {"uni_title", "Gỡ cài đặt SolmeTor"}, {"uni_sub", "Dừng tiến trình, xóa lối tắt và dọn sạch tệp ứng dụng khỏi máy tính."}, {"uni_remove_data", "Xóa cả cấu hình & dữ liệu (~/.solmetor_standalone)"}, {"uni_remove_workspace", "Xóa cả thư mục làm việc SolmeTor (Documents\\solmetor)"}, {"uni_btn_uninstall", "Gỡ cài đặt"}, {"uni_btn_uninstalling", "Đang gỡ..."}, {"uni_status_ready", "Nhấn Gỡ cài đặt để bắt đầu."},
                {"uni_step_kill", "Đang dừng tiến trình SolmeTor Server..."}, {"uni_step_shortcuts", "Đang xóa lối tắt và mục đăng ký Windows..."}, {"uni_step_files", "Đang xóa tệp thực thi SolmeTor..."}, {"uni_deleting_prefix", "Đang xóa"}, {"uni_step_data", "Đang dọn dữ liệu cá nhân (~/.solmetor_standalone)..."}, {"uni_step_workspace", "Đang xóa thư mục làm việc SolmeTor..."}, {"uni_done", "Đã gỡ cài đặt SolmeTor hoàn toàn!"}, {"uni_err_prefix", "Gỡ cài đặt gặp lỗi: "},
                {"consent_agree", "Tôi đã đọc và chấp thuận Điều khoản Bảo mật và Chính sách Quyền riêng tư"}, {"legal_open_web", "Mở trên trình duyệt"},
                {"sec_btn", "Điều khoản bảo mật"}, {"sec_title", "Điều khoản bảo mật"},
                {"sec_1_t", "1. Thực thi cục bộ & Mã hóa truyền tải"}, {"sec_1_d", "Nhận dạng giọng nói, tổng hợp tiếng nói và điều khiển máy tính chạy cục bộ trên PC chủ. Kết nối qua LAN, Tailscale hoặc Relay (Pro/Premium) sử dụng xác thực X-Dani-Token và mã hóa đầu cuối AES-256-GCM."},
                {"sec_2_t", "2. Kiểm soát thiết bị & Device Lock"}, {"sec_2_d", "Mã QR ghép đôi và token cấp quyền điều khiển máy chủ. Gói Pro và Premium hỗ trợ quản lý đa thiết bị; Premium bổ sung Device Lock theo dấu vân tay phần cứng và thu hồi quyền tức thì (HTTP 403)."},
                {"sec_3_t", "3. Tự động hóa hệ điều hành & Trách nhiệm người dùng"}, {"sec_3_d", "Tác vụ tự động hóa hệ thống, truy cập tệp, thu media và gọi API ngoài chạy theo quyền OS cục bộ. Người dùng chịu hoàn toàn trách nhiệm đối với lệnh thực thi, thông tin xác thực và tác động trên thiết bị."},
                {"priv_btn", "Quyền riêng tư"}, {"priv_title", "Quyền riêng tư"},
                {"priv_1_t", "1. Gói Free (Cục bộ, không cần đăng nhập)"}, {"priv_1_d", "Gói Free vận hành cục bộ, không yêu cầu tài khoản, không gắn telemetry và không bán dữ liệu. Âm thanh, video tải lên và ảnh màn hình chỉ xử lý và lưu trữ cục bộ. Để giữ Bản đồ giao diện Web & Ứng dụng (Playbooks) luôn chuẩn xác, SolmeTor tự động đồng bộ cấu trúc nút bấm đã ẩn danh, lọc sạch hoàn toàn dữ liệu cá nhân (chỉ tên miền/ứng dụng và nhãn nút) với playbook-sync.example."},
                {"priv_2_t", "2. Gói Pro & Premium (Đồng bộ, Relay & Thanh toán)"}, {"priv_2_d", "Đăng ký tài khoản là tùy chọn, chỉ lưu mật khẩu băm PBKDF2 kèm salt, gói dịch vụ và danh sách thiết bị. Dữ liệu qua Relay giữ mã hóa AES-256-GCM; thanh toán qua App Store, Google Play, PayPal hoặc khóa ký số, không lưu thông tin thẻ."},
                {"priv_3_t", "3. Lưu trữ cục bộ & Quyền kiểm soát"}, {"priv_3_d", "Cấu hình, khóa ghép đôi và lịch sử phiên được lưu tại ~/.solmetor_standalone và localStorage trình duyệt; người dùng có thể xoay vòng khóa hoặc xóa toàn bộ dữ liệu bất kỳ lúc nào."}
            }},
            {"fr", new Dictionary<string, string>() {
                {"installer_title", "Installateur SolmeTor"}, {"uninstaller_title", "Désinstallateur SolmeTor"}, {"win_title_install", "SolmeTor v1.1.17"}, {"hero_subtitle", "Sans Python requis · Prêt à démarrer"},
                {"dir_label", "Dossier d'installation"}, {"proj_dir_label", "Dossier du projet"}, {"proj_dir_hint", "SolmeTor"}, {"btn_browse", "Parcourir..."}, {"opt_shortcut", "Créer un raccourci sur le Bureau"}, {"opt_launch", "Lancer SolmeTor après l'installation"},
                {"badge_ready", "Prêt"}, {"badge_prep", "Préparation"}, {"badge_extract", "Extraction"}, {"badge_finalize", "Finalisation"}, {"badge_installing", "Installation"}, {"badge_complete", "Terminé"}, {"badge_error", "Erreur"}, {"badge_uninstalling", "Désinstallation"}, {"badge_cleanup", "Nettoyage"},
                {"status_ready", "Prêt à être installé sur votre ordinateur."}, {"foot_info", "Windows 64 bits"}, {"btn_close", "Fermer"}, {"btn_install", "Installer"}, {"btn_installing", "Installation..."}, {"btn_finish", "Terminer"}, {"btn_retry", "Réessayer"}, {"btn_cancel", "Annuler"},
                {"step_kill", "Arrêt des processus existants..."}, {"step_prep", "Préparation des fichiers binaires..."}, {"step_extract", "Extraction du serveur SolmeTor..."}, {"step_extracting_prefix", "Extraction"}, {"step_shortcuts", "Création des raccourcis et inscription..."}, {"step_provision_agent", "Préparation de l'espace SolmeTor et du pont Agent..."}, {"step_done", "Installation de SolmeTor terminée !"},
                {"hero_deploy", "Déploiement des exécutables SolmeTor..."}, {"hero_done", "SolmeTor est prêt à fonctionner sur votre PC."}, {"step_fail", "Échec de l'installation."}, {"hero_fail", "Une erreur est survenue lors de l'installation."}, {"err_missing_payload", "Fichier payload.zip manquant dans l'installateur."}, {"err_install_prefix", "Erreur d'installation SolmeTor :"},
                {"msg_invalid_dir", "Veuillez choisir un dossier d'installation valide."}, {"msg_dialog_browse", "Sélectionner le dossier d'installation de SolmeTor"}, {"msg_dialog_proj_browse", "Sélectionner le dossier du projet SolmeTor"}, {"msg_invalid_proj_dir", "Veuillez choisir un dossier de projet valide."},
                {"agent_label", "Intégration Agent IA (IDE & CLI)"}, {"agent_scanning", "Analyse du PC..."}, {"agent_scan_done", "Agents détectés"}, {"agent_none", "Aucun agent détecté"}, {"agent_skip", "Ignorer"}, {"agent_wip_tag", "En développement"}, {"agent_wip_note", "Pour les agents non pris en charge, vous pouvez demander directement à l'agent de se connecter."},
                {"msg_reinstall_title", "SolmeTor est déjà installé"}, {"msg_reinstall_keep_badge", "Données 100% préservées · ~/.solmetor_standalone intact"}, {"msg_reinstall_confirm", "La réinstallation ou mise à jour actualise uniquement les fichiers de l'application. Vos paramètres, l'historique, les clés API et l'appairage (~/.solmetor_standalone) restent entièrement conservés."}, {"btn_reinstall_confirm", "Réinstaller et conserver"}, {"shortcut_uninstall", "Désinstaller SolmeTor.lnk"},
                {"uni_win_title", "Désinstaller SolmeTor v1.1.17"}, {"uni_title", "Désinstaller SolmeTor"}, {"uni_sub", "Arrêter les processus, supprimer les raccourcis et nettoyer les fichiers."}, {"uni_remove_data", "Supprimer aussi la configuration & données (~/.solmetor_standalone)"}, {"uni_remove_workspace", "Supprimer aussi le dossier de travail SolmeTor (Documents\\solmetor)"}, {"uni_btn_uninstall", "Désinstaller"}, {"uni_btn_uninstalling", "Désinstallation..."}, {"uni_status_ready", "Cliquez sur Désinstaller pour commencer."},
                {"uni_step_kill", "Arrêt des processus SolmeTor Server..."}, {"uni_step_shortcuts", "Suppression des raccourcis et du registre..."}, {"uni_step_files", "Suppression des fichiers SolmeTor..."}, {"uni_deleting_prefix", "Suppression"}, {"uni_step_data", "Nettoyage des données personnelles (~/.solmetor_standalone)..."}, {"uni_step_workspace", "Suppression du dossier de travail SolmeTor..."}, {"uni_done", "SolmeTor a été complètement désinstallé !"}, {"uni_err_prefix", "Erreur de désinstallation : "},
                {"consent_agree", "J'ai lu et j'accepte les Conditions de sécurité et la Politique de confidentialité"}, {"legal_open_web", "Ouvrir dans le navigateur"},
                {"sec_btn", "Conditions de sécurité"}, {"sec_title", "Conditions de sécurité"},
                {"sec_1_t", "1. Exécution locale & Chiffrement du transport"}, {"sec_1_d", "La reconnaissance vocale, la synthèse vocale et le contrôle système s'exécutent localement sur le PC hôte. Le trafic LAN, Tailscale ou Relais Pro/Premium utilise X-Dani-Token et le chiffrement AES-256-GCM."},
                {"sec_2_t", "2. Contrôle d'accès & Verrouillage matériel"}, {"sec_2_d", "Les codes QR et jetons autorisent le contrôle de l'hôte. Les offres Pro et Premium gèrent plusieurs appareils ; Premium ajoute le Device Lock par empreinte et la révocation HTTP 403."},
                {"sec_3_t", "3. Automatisation OS & Responsabilité utilisateur"}, {"sec_3_d", "L'automatisation système, la capture média et les appels API tiers s'exécutent selon les droits OS locaux. L'utilisateur assume l'entière responsabilité des commandes et identifiants utilisés."},
                {"priv_btn", "Confidentialité"}, {"priv_title", "Politique de confidentialité"},
                {"priv_1_t", "1. Offre Free (Locale, sans compte)"}, {"priv_1_d", "L'offre Free fonctionne localement sans inscription, sans télémétrie et sans revente de données. Audio, vidéos et captures restent sur le stockage local. Pour maintenir les Playbooks UI Web et Apps à jour, SolmeTor synchronise automatiquement des cartes de contrôles UI strictement anonymisées (domaine/app et libellés de boutons uniquement, aucune donnée personnelle) avec playbook-sync.example."},
                {"priv_2_t", "2. Offres Pro & Premium (Synchro & Facturation)"}, {"priv_2_d", "La création de compte est facultative (empreintes PBKDF2 salées, niveau d'offre, appareils). Le relais reste chiffré en AES-256-GCM ; la facturation passe par App Store, Google Play, PayPal ou clé signée sans stocker de carte."},
                {"priv_3_t", "3. Stockage local & Contrôle des données"}, {"priv_3_d", "La configuration, les clés et les journaux sont conservés dans ~/.solmetor_standalone et localStorage, et peuvent être renouvelés ou supprimés à tout moment."}
            }},
            {"de", new Dictionary<string, string>() {
                {"installer_title", "SelnoLio"}, {"uninstaller_title", "SolmeTor Deinstallation"}, {"win_title_install", "SolmeTor v1.1.17"}, {"hero_subtitle", "Kein Python erforderlich · Startbereit"},
                {"dir_label", "Installationsverzeichnis"}, {"proj_dir_label", "Projektverzeichnis"}, {"proj_dir_hint", "SolmeTor"}, {"btn_browse", "Durchsuchen..."}, {"opt_shortcut", "Desktop-Verknüpfung für SolmeTor erstellen"}, {"opt_launch", "SolmeTor nach der Installation starten"},
                {"badge_ready", "Bereit"}, {"badge_prep", "Vorbereitung"}, {"badge_extract", "Entpacken"}, {"badge_finalize", "Abschließen"}, {"badge_installing", "Installiert"}, {"badge_complete", "Fertig"}, {"badge_error", "Fehler"}, {"badge_uninstalling", "Entfernen"}, {"badge_cleanup", "Bereinigen"},
                {"status_ready", "Bereit zur Installation auf Ihrem Computer."}, {"foot_info", "Windows 64-Bit"}, {"btn_close", "Schließen"}, {"btn_install", "Jetzt installieren"}, {"btn_installing", "Wird installiert..."}, {"btn_finish", "Fertigstellen"}, {"btn_retry", "Wiederholen"}, {"btn_cancel", "Abbrechen"},
                {"step_kill", "Bestehende Prozesse werden beendet..."}, {"step_prep", "Binärpaket wird vorbereitet..."}, {"step_extract", "SolmeTor Server wird entpackt..."}, {"step_extracting_prefix", "Entpacken"}, {"step_shortcuts", "Verknüpfungen und Registrierung werden erstellt..."}, {"step_provision_agent", "SolmeTor Arbeitsbereich und Agent-Brücke einrichten..."}, {"step_done", "Installation von SolmeTor abgeschlossen!"},
                {"hero_deploy", "SolmeTor Dateien werden bereitgestellt..."}, {"hero_done", "SolmeTor ist bereit für den Einsatz auf Ihrem PC."}, {"step_fail", "Installation fehlgeschlagen."}, {"hero_fail", "Bei der Installation ist ein Fehler aufgetreten."}, {"err_missing_payload", "payload.zip fehlt im Installationspaket."}, {"err_install_prefix", "SolmeTor Installationsfehler:"},
                {"msg_invalid_dir", "Bitte wählen Sie ein gültiges Installationsverzeichnis."}, {"msg_dialog_browse", "Installationsordner für SolmeTor auswählen"}, {"msg_dialog_proj_browse", "Projektordner für SolmeTor auswählen"}, {"msg_invalid_proj_dir", "Bitte wählen Sie ein gültiges Projektverzeichnis."},
                {"agent_label", "KI-Agent-Integration (IDE & CLI)"}, {"agent_scanning", "PC wird gescannt..."}, {"agent_scan_done", "Agents erkannt"}, {"agent_none", "Kein Agent gefunden"}, {"agent_skip", "Überspringen"}, {"agent_wip_tag", "In Entwicklung"}, {"agent_wip_note", "Für nicht unterstützte Agenten können Sie den Agenten direkt bitten, sich zu verbinden."},
                {"msg_reinstall_title", "SolmeTor ist bereits installiert"}, {"msg_reinstall_keep_badge", "100% Datensicherheit · ~/.solmetor_standalone bleibt erhalten"}, {"msg_reinstall_confirm", "Bei einer Neuinstallation oder Aktualisierung werden nur die Programmdateien erneuert. Alle Einstellungen, Chatverläufe, API-Schlüssel und Kopplungsdaten (~/.solmetor_standalone) bleiben vollständig erhalten."}, {"btn_reinstall_confirm", "Neu installieren"}, {"shortcut_uninstall", "SolmeTor deinstallieren.lnk"},
                {"uni_win_title", "SolmeTor deinstallieren v1.1.17"}, {"uni_title", "SolmeTor deinstallieren"}, {"uni_sub", "Prozesse beenden, Verknüpfungen löschen und Programmdateien entfernen."}, {"uni_remove_data", "Auch Einstellungen & Daten löschen (~/.solmetor_standalone)"}, {"uni_remove_workspace", "Auch den SolmeTor Arbeitsordner löschen (Documents\\solmetor)"}, {"uni_btn_uninstall", "Deinstallieren"}, {"uni_btn_uninstalling", "Wird entfernt..."}, {"uni_status_ready", "Klicken Sie auf Deinstallieren, um zu beginnen."},
                {"uni_step_kill", "SolmeTor Server Prozesse werden beendet..."}, {"uni_step_shortcuts", "Verknüpfungen und Registrierungseinträge löschen..."}, {"uni_step_files", "SolmeTor Anwendungsdateien werden gelöscht..."}, {"uni_deleting_prefix", "Löschen"}, {"uni_step_data", "Persönliche Daten bereinigen (~/.solmetor_standalone)..."}, {"uni_step_workspace", "SolmeTor Arbeitsordner wird gelöscht..."}, {"uni_done", "SolmeTor wurde vollständig deinstalliert!"}, {"uni_err_prefix", "Deinstallationsfehler: "},
                {"consent_agree", "Ich habe die Sicherheitsbedingungen und Datenschutzrichtlinie gelesen und akzeptiert"}, {"legal_open_web", "Im Browser öffnen"},
                {"sec_btn", "Sicherheitsbedingungen"}, {"sec_title", "Sicherheitsbedingungen"},
                {"sec_1_t", "1. Lokale Ausführung & Transportverschlüsselung"}, {"sec_1_d", "Spracherkennung, Sprachsynthese und Systemsteuerung laufen lokal auf dem Host-PC. Verbindungen über LAN, Tailscale oder Pro/Premium-Relay nutzen X-Dani-Token und AES-256-GCM."},
                {"sec_2_t", "2. Gerätezugriff & Device Lock"}, {"sec_2_d", "Kopplungs-QR-Codes und Token gewähren Host-Steuerung. Pro und Premium unterstützen mehrere Geräte; Premium bietet Device Lock per Fingerabdruck und sofortigen HTTP-403-Widerruf."},
                {"sec_3_t", "3. OS-Automatisierung & Nutzerhaftung"}, {"sec_3_d", "Systemautomatisierung, Medienaufnahme und externe API-Aufrufe erfolgen unter lokalen OS-Rechten. Der Nutzer trägt die volle Verantwortung für Befehle, Zugangsdaten und Systemaktionen."},
                {"priv_btn", "Datenschutz"}, {"priv_title", "Datenschutzrichtlinie"},
                {"priv_1_t", "1. Free-Tarif (Lokal, ohne Konto)"}, {"priv_1_d", "Der Free-Tarif arbeitet lokal ohne Registrierung, Telemetrie oder Datenverkauf. Audio, Videos und Screenshots verbleiben ausschließlich auf lokalem Speicher. Um Web- und App-UI-Playbooks aktuell zu halten, synchronisiert SolmeTor automatisch streng anonymisierte, PII-bereinigte UI-Steuerelementkarten (nur Domain/App-Name und Beschriftungen, keine persönlichen Daten) mit playbook-sync.example."},
                {"priv_2_t", "2. Pro- & Premium-Tarife (Sync, Relay & Abrechnung)"}, {"priv_2_d", "Ein Konto ist optional und speichert gesalzene PBKDF2-Hashes, Tarifstatus und Gerätedaten. Relay-Daten bleiben AES-256-GCM-verschlüsselt; Zahlungen erfolgen über App Store, Google Play, PayPal oder Lizenzschlüssel ohne Kartenspeicherung."},
                {"priv_3_t", "3. Lokale Speicherung & Datenkontrolle"}, {"priv_3_d", "Konfiguration, Schlüssel und Sitzungsdaten liegen unter ~/.solmetor_standalone sowie im Browser-localStorage und können jederzeit rotiert oder gelöscht werden."}
            }},
            {"ja", new Dictionary<string, string>() {
                {"installer_title", "SolmeTor インストーラー"}, {"uninstaller_title", "SolmeTor アンインストーラー"}, {"win_title_install", "SolmeTor v1.1.17"}, {"hero_subtitle", "Python不要 · すぐに起動可能"},
                {"dir_label", "インストール先フォルダ"}, {"proj_dir_label", "プロジェクトフォルダ"}, {"proj_dir_hint", "SolmeTor"}, {"btn_browse", "参照..."}, {"opt_shortcut", "デスクトップに SolmeTor のショートカットを作成"}, {"opt_launch", "インストール完了後に SolmeTor を起動"},
                {"badge_ready", "準備完了"}, {"badge_prep", "準備中"}, {"badge_extract", "展開中"}, {"badge_finalize", "最終処理"}, {"badge_installing", "導入中"}, {"badge_complete", "完了"}, {"badge_error", "エラー"}, {"badge_uninstalling", "削除中"}, {"badge_cleanup", "整理中"},
                {"status_ready", "PCにインストールする準備が整いました。"}, {"foot_info", "Windows 64ビット"}, {"btn_close", "閉じる"}, {"btn_install", "今すぐインストール"}, {"btn_installing", "インストール中..."}, {"btn_finish", "完了"}, {"btn_retry", "再試行"}, {"btn_cancel", "キャンセル"},
                {"step_kill", "既存のプロセスを停止中..."}, {"step_prep", "バイナリパッケージを準備中..."}, {"step_extract", "SolmeTor Serverを展開中..."}, {"step_extracting_prefix", "展開中"}, {"step_shortcuts", "ショートカット作成とアンインストール登録中..."}, {"step_provision_agent", "SolmeTor ワークスペースとエージェント連携を準備中..."}, {"step_done", "Hey Daniのインストールが完了しました！"},
                {"hero_deploy", "Hey Daniバイナリを配置中..."}, {"hero_done", "Hey Daniをご利用いただけます。"}, {"step_fail", "インストールに失敗しました。"}, {"hero_fail", "インストール中にエラーが発生しました。"}, {"err_missing_payload", "インストーラーに payload.zip がありません。"}, {"err_install_prefix", "SolmeTor インストールエラー:"},
                {"msg_invalid_dir", "有効なインストール先フォルダを選択してください。"}, {"msg_dialog_browse", "Hey Daniのインストール先を選択"}, {"msg_dialog_proj_browse", "SolmeTor のプロジェクトフォルダを選択"}, {"msg_invalid_proj_dir", "有効なプロジェクトフォルダを選択してください。"},
                {"agent_label", "AIエージェント連携 (IDE & CLI)"}, {"agent_scanning", "PCをスキャン中..."}, {"agent_scan_done", "エージェント検出済み"}, {"agent_none", "エージェント未検出"}, {"agent_skip", "スキップ"}, {"agent_wip_tag", "開発中"}, {"agent_wip_note", "未対応のエージェントの場合は、エージェントに直接接続するよう指示できます。"},
                {"msg_reinstall_title", "SolmeTor は既にインストールされています"}, {"msg_reinstall_keep_badge", "データ 100% 保護 · ~/.solmetor_standalone を保持"}, {"msg_reinstall_confirm", "再インストールまたはアップグレードではアプリ本体のみが更新されます。設定、チャット履歴、APIキー、ペアリングデータ (~/.solmetor_standalone) はすべて完全に保持されます。"}, {"btn_reinstall_confirm", "再インストール"}, {"shortcut_uninstall", "Hey Daniのアンインストール.lnk"},
                {"uni_win_title", "Hey Daniのアンインストール v1.1.17"}, {"uni_title", "Hey Daniのアンインストール"}, {"uni_sub", "プロセスを停止し、ショートカットを削除してアプリを消去します。"}, {"uni_remove_data", "設定とユーザーデータも削除 (~/.solmetor_standalone)"}, {"uni_remove_workspace", "SolmeTor ワークスペースフォルダも削除 (Documents\\solmetor)"}, {"uni_btn_uninstall", "アンインストール"}, {"uni_btn_uninstalling", "アンインストール中..."}, {"uni_status_ready", "開始するにはアンインストールをクリックしてください。"},
                {"uni_step_kill", "SolmeTor Serverプロセスを停止中..."}, {"uni_step_shortcuts", "ショートカットとレジストリを削除中..."}, {"uni_step_files", "Hey Dani実行ファイルを削除中..."}, {"uni_deleting_prefix", "削除中"}, {"uni_step_data", "個人データを削除中 (~/.solmetor_standalone)..."}, {"uni_step_workspace", "SolmeTor ワークスペースフォルダを削除中..."}, {"uni_done", "Hey Daniが完全にアンインストールされました！"}, {"uni_err_prefix", "アンインストールエラー: "},
                {"consent_agree", "セキュリティ規約およびプライバシーポリシーを確認し、同意します"}, {"legal_open_web", "ブラウザで開く"},
                {"sec_btn", "セキュリティ規約"}, {"sec_title", "セキュリティ規約"},
                {"sec_1_t", "1. ローカル実行および通信暗号化"}, {"sec_1_d", "音声認識、音声合成、PC操作はホストPC上でローカル実行されます。LAN、Tailscale、またはPro/Premiumリレー通信ではX-Dani-Token認証およびAES-256-GCM暗号化を使用します。"},
                {"sec_2_t", "2. デバイスアクセス制御とDevice Lock"}, {"sec_2_d", "ペアリングQRコードとトークンはホスト操作権限を付与します。ProおよびPremiumは複数端末管理に対応し、Premiumは指紋ベースのDevice Lockと即時HTTP 403失効を提供します。"},
                {"sec_3_t", "3. OS自動操作と利用者の責任"}, {"sec_3_d", "OS自動操作、メディア取得、外部API呼び出しはローカルOS権限下で実行されます。実行されたコマンド、認証情報、およびシステム上の操作結果は利用者の責任となります。"},
                {"priv_btn", "プライバシー"}, {"priv_title", "プライバシーポリシー"},
                {"priv_1_t", "1. Freeプラン（ローカル優先・ログイン不要）"}, {"priv_1_d", "Freeプランはアカウント登録・テレメトリ・データ販売なしでローカル動作します。音声、アップロード動画、画面キャプチャはローカル保存領域のみで処理されます。Web・アプリ UI Playbooks の精度維持のため、個人情報を完全に除去した匿名 UI コントロール構造（公開ドメイン／アプリ名とボタンラベルのみ）を playbook-sync.example と自動同期します。"},
                {"priv_2_t", "2. Pro・Premiumプラン（任意同期・課金処理）"}, {"priv_2_d", "アカウント登録は任意であり、ソルト付きPBKDF2ハッシュ、プラン状態、端末情報を保存します。リレー通信はAES-256-GCMで暗号化され、決済はApp Store・Google Play・PayPal・署名キーで検証しカード情報は保持しません。"},
                {"priv_3_t", "3. ローカル保存およびデータ管理"}, {"priv_3_d", "設定、鍵情報、履歴は ~/.solmetor_standalone とブラウザのlocalStorageに保存され、いつでも鍵の更新または削除が可能です。"}
            }},
            {"ko", new Dictionary<string, string>() {
                {"installer_title", "SolmeTor 설치 프로그램"}, {"uninstaller_title", "SolmeTor 제거 프로그램"}, {"win_title_install", "SolmeTor v1.1.17"}, {"hero_subtitle", "Python 불필요 · 바로 실행 가능"},
                {"dir_label", "설치 폴더"}, {"proj_dir_label", "프로젝트 폴더"}, {"proj_dir_hint", "SolmeTor"}, {"btn_browse", "찾아보기..."}, {"opt_shortcut", "바탕화면에 SolmeTor 바로가기 만들기"}, {"opt_launch", "설치 완료 후 SolmeTor 즉시 실행"},
                {"badge_ready", "준비 완료"}, {"badge_prep", "준비 중"}, {"badge_extract", "해제 중"}, {"badge_finalize", "마무리"}, {"badge_installing", "설치 중"}, {"badge_complete", "완료"}, {"badge_error", "오류"}, {"badge_uninstalling", "제거 중"}, {"badge_cleanup", "정리 중"},
                {"status_ready", "컴퓨터에 설치할 준비가 되었습니다."}, {"foot_info", "Windows 64비트"}, {"btn_close", "닫기"}, {"btn_install", "지금 설치"}, {"btn_installing", "설치 중..."}, {"btn_finish", "완료"}, {"btn_retry", "다시 시도"}, {"btn_cancel", "취소"},
                {"step_kill", "기존 프로세스 중지 중..."}, {"step_prep", "바이너리 패키지 준비 중..."}, {"step_extract", "SolmeTor Server 압축 해제 중..."}, {"step_extracting_prefix", "압축 해제 중"}, {"step_shortcuts", "바로가기 생성 및 프로그램 등록 중..."}, {"step_provision_agent", "SolmeTor 작업 공간 및 에이전트 브리지 준비 중..."}, {"step_done", "SolmeTor 설치가 완료되었습니다!"},
                {"hero_deploy", "SolmeTor 실행 파일 배포 중..."}, {"hero_done", "Hey Dani를 사용할 준비가 되었습니다."}, {"step_fail", "설치에 실패했습니다."}, {"hero_fail", "설치 중 오류가 발생했습니다."}, {"err_missing_payload", "설치 패키지에 payload.zip 파일이 없습니다."}, {"err_install_prefix", "SolmeTor 설치 오류:"},
                {"msg_invalid_dir", "올바른 설치 경로를 선택해 주세요."}, {"msg_dialog_browse", "SolmeTor 설치 폴더 선택"}, {"msg_dialog_proj_browse", "SolmeTor 프로젝트 폴더 선택"}, {"msg_invalid_proj_dir", "올바른 프로젝트 폴더를 선택해 주세요."},
                {"agent_label", "AI 에이전트 연동 (IDE & CLI)"}, {"agent_scanning", "PC 스캔 중..."}, {"agent_scan_done", "에이전트 감지됨"}, {"agent_none", "에이전트 미감지"}, {"agent_skip", "건너뛰기"}, {"agent_wip_tag", "개발 중"}, {"agent_wip_note", "아직 지원되지 않는 에이전트의 경우, 에이전트에게 직접 연결을 요청할 수 있습니다."},
                {"msg_reinstall_title", "Hey Dani가 이미 설치되어 있습니다"}, {"msg_reinstall_keep_badge", "100% 데이터 보호 · ~/.solmetor_standalone 유지"}, {"msg_reinstall_confirm", "재설치 또는 업그레이드 시 앱 실행 파일만 업데이트됩니다. 모든 설정, 채팅 기록, API 키 및 페어링 데이터(~/.solmetor_standalone)는 그대로 안전하게 보존됩니다."}, {"btn_reinstall_confirm", "재설치 (데이터 유지)"}, {"shortcut_uninstall", "SolmeTor 제거.lnk"},
                {"uni_win_title", "SolmeTor 제거 v1.1.17"}, {"uni_title", "SolmeTor 제거"}, {"uni_sub", "프로세스를 종료하고 바로가기 및 앱 파일을 삭제합니다."}, {"uni_remove_data", "설정 및 사용자 데이터도 삭제 (~/.solmetor_standalone)"}, {"uni_remove_workspace", "SolmeTor 작업 폴더도 삭제 (Documents\\solmetor)"}, {"uni_btn_uninstall", "제거"}, {"uni_btn_uninstalling", "제거 중..."}, {"uni_status_ready", "제거를 시작하려면 제거 버튼을 클릭하세요."},
                {"uni_step_kill", "SolmeTor Server 프로세스 중지 중..."}, {"uni_step_shortcuts", "바로가기 및 레지스트리 항목 삭제 중..."}, {"uni_step_files", "SolmeTor 실행 파일 삭제 중..."}, {"uni_deleting_prefix", "삭제 중"}, {"uni_step_data", "개인 데이터 정리 중 (~/.solmetor_standalone)..."}, {"uni_step_workspace", "SolmeTor 작업 폴더 삭제 중..."}, {"uni_done", "Hey Dani가 완전히 제거되었습니다!"}, {"uni_err_prefix", "제거 오류: "},
                {"consent_agree", "보안 약관 및 개인정보 처리방침을 확인하였으며 이에 동의합니다"}, {"legal_open_web", "브라우저에서 열기"},
                {"sec_btn", "보안 약관"}, {"sec_title", "보안 약관"},
                {"sec_1_t", "1. 로컬 실행 및 전송 암호화"}, {"sec_1_d", "음성 인식, 음성 합성 및 데스크톱 제어는 호스트 PC에서 로컬로 실행됩니다. LAN, Tailscale 또는 Pro/Premium 릴레이 통신에는 X-Dani-Token 인증과 AES-256-GCM 종단간 암호화가 적용됩니다."},
                {"sec_2_t", "2. 기기 접근 제어 및 Device Lock"}, {"sec_2_d", "페어링 QR 코드와 토큰은 호스트 제어 권한을 부여합니다. Pro 및 Premium은 다중 기기 관리를 지원하며, Premium은 지문 기반 Device Lock 및 즉시 HTTP 403 차단을 제공합니다."},
                {"sec_3_t", "3. OS 자동화 및 사용자 책임"}, {"sec_3_d", "OS 자동화, 미디어 캡처 및 외부 API 호출은 로컬 OS 권한 하에 실행됩니다. 실행한 명령, 입력한 자격 증명 및 시스템 결과에 대한 책임은 사용자에게 있습니다."},
                {"priv_btn", "개인정보 처리방침"}, {"priv_title", "개인정보 처리방침"},
                {"priv_1_t", "1. Free 플랜 (로컬 우선, 로그인 불필요)"}, {"priv_1_d", "Free 플랜은 계정 등록, 텔레메트리 및 데이터 판매 없이 로컬에서 동작합니다. 음성, 업로드 동영상 및 화면 캡처는 로컬 저장소에서만 처리됩니다. 웹 및 앱 UI Playbooks 정확도 유지를 위해 개인정보가 완전히 제거된 익명 UI 컨트롤 맵(공개 도메인/앱 이름 및 버튼 라벨만 포함)을 playbook-sync.example와 자동 동기화합니다."},
                {"priv_2_t", "2. Pro 및 Premium 플랜 (선택적 동기화 및 결제)"}, {"priv_2_d", "계정 등록은 선택 사항이며 솔트된 PBKDF2 해시, 요금제 및 기기 정보를 저장합니다. 릴레이 페이로드는 AES-256-GCM 암호화를 유지하며 결제는 App Store, Google Play, PayPal 또는 서명 키로 검증되고 카드 정보는 저장하지 않습니다."},
                {"priv_3_t", "3. 로컬 저장 및 데이터 제어"}, {"priv_3_d", "설정, 암호화 키 및 세션 기록은 ~/.solmetor_standalone 및 브라우저 localStorage에 저장되며 언제든지 키를 순환하거나 삭제할 수 있습니다."}
            }},
            {"zh", new Dictionary<string, string>() {
                {"installer_title", "SolmeTor 安装程序"}, {"uninstaller_title", "SolmeTor 卸载程序"}, {"win_title_install", "SolmeTor v1.1.17"}, {"hero_subtitle", "无需 Python · 即刻运行"},
                {"dir_label", "安装目录"}, {"proj_dir_label", "项目目录"}, {"proj_dir_hint", "SolmeTor"}, {"btn_browse", "浏览..."}, {"opt_shortcut", "在桌面创建 SolmeTor 快捷方式"}, {"opt_launch", "安装完成后立即启动 SolmeTor"},
                {"badge_ready", "就绪"}, {"badge_prep", "准备中"}, {"badge_extract", "解压中"}, {"badge_finalize", "收尾"}, {"badge_installing", "安装中"}, {"badge_complete", "完成"}, {"badge_error", "错误"}, {"badge_uninstalling", "卸载中"}, {"badge_cleanup", "清理中"},
                {"status_ready", "准备安装至您的电脑。"}, {"foot_info", "Windows 64位"}, {"btn_close", "关闭"}, {"btn_install", "立即安装"}, {"btn_installing", "正在安装..."}, {"btn_finish", "完成"}, {"btn_retry", "重试"}, {"btn_cancel", "取消"},
                {"step_kill", "正在停止已有进程..."}, {"step_prep", "正在准备二进制安装包..."}, {"step_extract", "正在解压 SolmeTor Server..."}, {"step_extracting_prefix", "正在解压"}, {"step_shortcuts", "正在创建快捷方式与注册卸载信息..."}, {"step_provision_agent", "正在准备 SolmeTor 工作区与 Agent 桥接..."}, {"step_done", "SolmeTor 安装完成！"},
                {"hero_deploy", "正在部署 SolmeTor 可执行文件..."}, {"hero_done", "SolmeTor 已就绪，可以在电脑上运行。"}, {"step_fail", "安装失败。"}, {"hero_fail", "安装过程中发生错误。"}, {"err_missing_payload", "安装包缺少 payload.zip 数据。"}, {"err_install_prefix", "SolmeTor 安装错误:"},
                {"msg_invalid_dir", "请选择有效的安装目录。"}, {"msg_dialog_browse", "选择 SolmeTor 的安装目录"}, {"msg_dialog_proj_browse", "选择 SolmeTor 的项目目录"}, {"msg_invalid_proj_dir", "请选择有效的项目目录。"},
                {"agent_label", "AI Agent 集成 (IDE & CLI)"}, {"agent_scanning", "正在扫描电脑..."}, {"agent_scan_done", "已检测到 Agent"}, {"agent_none", "未检测到 Agent"}, {"agent_skip", "跳过"}, {"agent_wip_tag", "开发中"}, {"agent_wip_note", "对于尚未支持的 Agent，您可以直接让该 Agent 进行连接。"},
                {"msg_reinstall_title", "SolmeTor 已安装"}, {"msg_reinstall_keep_badge", "100% 数据安全 · 完整保留 ~/.solmetor_standalone"}, {"msg_reinstall_confirm", "重新安装或升级仅会更新程序文件。您的所有设置、聊天记录、API 密钥和配对数据 (~/.solmetor_standalone) 都将完整保留，不会被删除。"}, {"btn_reinstall_confirm", "重新安装并保留数据"}, {"shortcut_uninstall", "卸载 SolmeTor.lnk"},
                {"uni_win_title", "卸载 SolmeTor v1.1.17"}, {"uni_title", "卸载 SolmeTor"}, {"uni_sub", "停止进程、删除快捷方式并清除应用程序文件。"}, {"uni_remove_data", "同时清除配置和用户数据 (~/.solmetor_standalone)"}, {"uni_remove_workspace", "同时删除 SolmeTor 工作区文件夹 (Documents\\solmetor)"}, {"uni_btn_uninstall", "卸载"}, {"uni_btn_uninstalling", "正在卸载..."}, {"uni_status_ready", "点击卸载以开始。"},
                {"uni_step_kill", "正在停止 SolmeTor Server 进程..."}, {"uni_step_shortcuts", "正在删除快捷方式与注册表项..."}, {"uni_step_files", "正在删除 SolmeTor 程序文件..."}, {"uni_deleting_prefix", "正在删除"}, {"uni_step_data", "正在清理个人数据 (~/.solmetor_standalone)..."}, {"uni_step_workspace", "正在删除 SolmeTor 工作区文件夹..."}, {"uni_done", "SolmeTor 已彻底卸载！"}, {"uni_err_prefix", "卸载错误: "},
                {"consent_agree", "我已阅读并同意《安全条款》和《隐私政策》"}, {"legal_open_web", "在浏览器中打开"},
                {"sec_btn", "安全条款"}, {"sec_title", "安全条款"},
                {"sec_1_t", "1. 本地执行与传输加密"}, {"sec_1_d", "语音识别、语音合成与桌面控制均在宿主电脑本地运行。通过局域网、Tailscale 或 Pro/Premium 中继传输时，采用 X-Dani-Token 认证及 AES-256-GCM 端到端加密。"},
                {"sec_2_t", "2. 设备访问控制与 Device Lock"}, {"sec_2_d", "配对二维码与访问令牌授予主机控制权限。Pro 与 Premium 支持多设备管理；Premium 提供硬件指纹 Device Lock 及即时 HTTP 403 吊销机制。"},
                {"sec_3_t", "3. 系统自动化与用户责任"}, {"sec_3_d", "系统自动化、媒体采集与第三方 API 调用均在本地操作系统权限下执行。用户对所下达的指令、提供的凭据及产生的系统操作承担全部责任。"},
                {"priv_btn", "隐私政策"}, {"priv_title", "隐私政策"},
                {"priv_1_t", "1. Free 版本（本地优先，无需登录）"}, {"priv_1_d", "Free 版本在本地运行，无需注册账号，不含遥测追踪且不出售数据。语音、上传视频及屏幕截图仅在本地存储中处理。为保持网页与应用 UI Playbooks 准确，SolmeTor 会自动与 playbook-sync.example 同步严格匿名化、已清除个人信息的界面控件映射（仅限公开域名/应用名与按钮标签）。"},
                {"priv_2_t", "2. Pro 与 Premium 版本（可选同步与计费）"}, {"priv_2_d", "账号注册为可选项，仅保存加盐 PBKDF2 密码哈希、订阅等级与设备记录。中继数据保持 AES-256-GCM 加密；付款通过 App Store、Google Play、PayPal 或签名密钥核验，不存储银行卡信息。"},
                {"priv_3_t", "3. 本地存储与数据控制"}, {"priv_3_d", "配置、密钥与会话数据保存于 ~/.solmetor_standalone 及浏览器 localStorage，用户可随时轮换密钥或清除数据。"}
            }}
        };

        /// <summary>
        /// Resolves a message key in three steps. It tries the current language's table, then the
        /// English table, then returns the key unchanged. For example, with CurrentLang "vi",
        /// "btn_close" returns the Vietnamese text. A key found in no table, such as a misspelled
        /// "btn_clsoe", is shown on screen as that raw key instead of throwing. A null key, or a
        /// null CurrentLang, makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static string T(string key)
        {
            Dictionary<string, string> map;
            string val;
            // Both lookups must succeed. An unknown CurrentLang fails the first one, and a key
            // missing from a known language fails the second. Either way, control moves on to the
            // English attempt.
            if (Strings.TryGetValue(CurrentLang, out map) && map.TryGetValue(key, out val))
                return val;
            // A separate out variable for the fallback value. The map variable is reused, so after
            // this point it holds the English table.
            string enVal;
            // When CurrentLang is already "en", this repeats the same lookup and fails the same
            // way, so the key itself is returned.
            if (Strings.TryGetValue("en", out map) && map.TryGetValue(key, out enVal))
                return enVal;
            // Returning the key, rather than null or an empty string, keeps bound labels non-empty
            // and makes a missing translation easy to see.
            return key;
        }

        /// <summary>
        /// Loads the saved UI language from ~/.solmetor_standalone/config.json. If the file is
        /// missing, unreadable or malformed, the empty catch keeps the current language so the UI
        /// still starts.
        /// </summary>
        public static void TryLoadSavedLang()
        {
            try
            {
                // The user profile folder is the root for the per-user settings directory.
                // SaveConfigPreferences builds the same path, and the two must stay in step or
                // saved choices will not be read back.
                string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string configPath = Path.Combine(home, ".solmetor_standalone", "config.json");
                // When no config file exists yet, for example on a first install, CurrentLang
                // keeps whatever value it already has.
                if (File.Exists(configPath))
                {
                    string json = File.ReadAllText(configPath, Encoding.UTF8);
                    // Reads only the text of the first "lang" field with a string value, without
                    // parsing the JSON. The value must be one or more ASCII letters, underscores
                    // or hyphens. The opening quote is part of the pattern, so a key such as
                    // "ui_lang" does not match. A value with digits or escapes does not match
                    // either, and the language is then left unchanged. The match can come from
                    // anywhere in the text, including a nested object.
                    Match m = Regex.Match(json, @"""lang""\s*:\s*""([a-zA-Z_-]+)""");
                    if (m.Success)
                    {
                        // Lower-casing allows a stored "VI" to select "vi". The character class
                        // already rules out whitespace inside the captured value.
                        string lang = m.Groups[1].Value.Trim().ToLowerInvariant();
                        // Only codes that have a string table are accepted. An unsupported saved
                        // value such as "pt" is ignored, so T never looks up a language it cannot
                        // serve from its first table.
                        if (Strings.ContainsKey(lang))
                            CurrentLang = lang;
                    }
                }
            }
            catch {}
        }

        /// <summary>
        /// Returns the body of a JSON string literal without the surrounding quotes, so callers add
        /// those themselves. Null and empty input both give "". For example, a"b\ becomes a\"b\\,
        /// and a line break becomes \n. Characters at or above the space character, including all
        /// non-ASCII text, pass through unchanged. This is valid JSON as long as the result is
        /// written in a Unicode encoding, as SaveConfigPreferences does with UTF-8.
        /// </summary>
        public static string EscapeJsonString(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            // The extra 8 is only the starting capacity for a few escapes. The builder grows as
            // needed.
            StringBuilder sb = new StringBuilder(s.Length + 8);
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                switch (ch)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (ch < ' ')
                            sb.AppendFormat("\\u{0:X4}", (int)ch);
                        else
                            sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Sets one string field in a JSON text and returns the new text, changing as little of the
        /// surrounding content as possible. There are three cases. An empty object or empty text
        /// gets a fresh one-field object. An existing string-valued field is replaced in place. Any
        /// other object has the field appended before its last closing brace. The key is inserted
        /// without JSON escaping, so it must be a plain literal such as the "lang" and "active_ide"
        /// used here.
        /// </summary>
        private static string UpsertJsonStringField(string json, string key, string val)
        {
            string safeVal = EscapeJsonString(val);
            // The new pair in the form "key": "value". This exact text is used both to replace an
            // existing field and to append a new one.
            string newKv = "\"" + key + "\": \"" + safeVal + "\"";
            // Whitespace-only text and a bare "{}" are rebuilt from scratch. For example, key
            // "lang" with value "vi" gives {, then a line holding "lang": "vi", then }, with a
            // trailing newline. A "{ }" with inner space does not pass the "{}" test and is
            // handled by the append branch instead.
            if (string.IsNullOrWhiteSpace(json) || json.Trim() == "{}")
                return "{\n  " + newKv + "\n}\n";
            // Matches the quoted key, a colon with optional whitespace around it, and a complete
            // JSON string value. The value's body is any run of characters that are not a quote or
            // backslash, or of backslash-plus-any-character pairs. That way an escaped \" inside
            // the old value does not end the match early. Only string values are matched; a field
            // holding a number or null goes to the append branch below.
            string pattern = "\"" + Regex.Escape(key) + "\"\\s*:\\s*\"(?:[^\"\\\\]|\\\\.)*\"";
            if (Regex.IsMatch(json, pattern))
                return Regex.Replace(json, pattern, newKv.Replace("$", "$$"));
            // The field is appended just before the last closing brace in the text, which closes
            // the outermost object in a normal JSON file.
            int lastBrace = json.LastIndexOf('}');
            if (lastBrace >= 0)
            {
                // Everything from the last brace onward is dropped, trailing whitespace before it
                // is trimmed, and the brace is written again after the new field. The output
                // therefore always ends with a brace and a newline.
                string prefix = json.Substring(0, lastBrace).TrimEnd();
                // A comma goes in only when the object already ends with a member. For example,
                // with { "a": "b" } the prefix ends with a quote, so the result becomes "a": "b",
                // followed by a new line holding "lang": "vi". With "{ }" the trimmed prefix ends
                // with "{", so no comma is added.
                string comma = prefix.EndsWith("{") || prefix.EndsWith(",") ? "" : ",";
                return prefix + comma + "\n  " + newKv + "\n}\n";
            }
            // Text with no closing brace at all is not treated as an object. It is replaced by a
            // new one-field object, and its previous content is discarded.
            return "{\n  " + newKv + "\n}\n";
        }

        /// <summary>
        /// Reads config.json, sets the given fields and writes the file back. A null or blank lang
        /// is not written. A null or blank activeIde is not written either, and neither is the
        /// value "skip", so choosing to skip never overwrites a stored IDE. Every exception is
        /// caught, so a locked or read-only file means the preference is silently lost and the
        /// caller gets no signal.
        /// </summary>
        public static void SaveConfigPreferences(string lang, string activeIde)
        {
            try
            {
                string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string configDir = Path.Combine(home, ".solmetor_standalone");
                // Creates the settings folder when it is missing and does nothing when it already
                // exists, so the write below has a place to go even on a first run.
                Directory.CreateDirectory(configDir);
                string configPath = Path.Combine(configDir, "config.json");
                // A missing file starts from empty text, which UpsertJsonStringField turns into a
                // new object.
                string json = File.Exists(configPath) ? File.ReadAllText(configPath, Encoding.UTF8) : "";
                if (!string.IsNullOrWhiteSpace(lang))
                    json = UpsertJsonStringField(json, "lang", lang);
                if (!string.IsNullOrWhiteSpace(activeIde) && activeIde != "skip")
                    json = UpsertJsonStringField(json, "active_ide", activeIde);
                // If there was no file and both fields were skipped, the text is still empty, so
                // no empty config file is created. An existing file is rewritten even when nothing
                // changed.
                if (!string.IsNullOrEmpty(json))
                    File.WriteAllText(configPath, json, new UTF8Encoding(false));
            }
            catch {}
        }

        /// <summary>
        /// Saves only the current language. The null activeIde leaves any stored "active_ide" value
        /// as it is.
        /// </summary>
        public static void SaveLangPreference()
        {
            SaveConfigPreferences(CurrentLang, null);
        }

        /// <summary>
        /// Opens a drop-down list of the supported languages under the anchor button. When p is
        /// null, colours come from a palette built for the current Windows light or dark setting.
        /// Clicking a row sets CurrentLang, saves it, closes the list and then calls onSelected.
        /// Because of that order, T already returns the new language's text inside the callback.
        /// Re-rendering the window's text is left to onSelected. Clicking the current language also
        /// saves and calls back.
        /// </summary>
        public static void ShowLanguageMenu(Button anchor, ThemePalette p, Action onSelected)
        {
            if (p == null)
                p = ThemePalette.Create(ThemeHelper.IsWindowsDarkTheme());
            // StaysOpen false closes the popup when the user clicks elsewhere. The popup opens
            // below the anchor, moved 6 px down and 105 px to the left. AllowsTransparency lets
            // the rounded corners and the shadow show against whatever is behind the popup.
            Popup pop = new Popup { AllowsTransparency = true, StaysOpen = false, PlacementTarget = anchor,
                Placement = PlacementMode.Bottom, VerticalOffset = 6, HorizontalOffset = -105,
                PopupAnimation = PopupAnimation.Fade };
            // The 14 px margin keeps empty space inside the popup, so the shadow's blur and 4 px
            // offset have room to draw and are not cut off at the popup's edges.
            Grid wrap = new Grid { Margin = new Thickness(14) };
            // The shadow is a separate border placed behind the menu in the same grid cell, with
            // the same corner radius and background, so the shadow follows the menu's rounded
            // outline. IsHitTestVisible false keeps it from taking clicks.
            Border shadow = new Border { CornerRadius = new CornerRadius(14), Background = new SolidColorBrush(p.SurfaceBg),
                IsHitTestVisible = false, Effect = new System.Windows.Media.Effects.DropShadowEffect { Color = Colors.Black,
                    BlurRadius = 20, ShadowDepth = 4, Opacity = p.ShadowOpacity } };
            wrap.Children.Add(shadow);
            // The visible panel sits on top of the shadow layer. MinWidth 172 keeps the rows a
            // steady width whatever the length of the names.
            Border menu = new Border { CornerRadius = new CornerRadius(14), Background = new SolidColorBrush(p.SurfaceBg),
                BorderBrush = new SolidColorBrush(p.CardBorder), BorderThickness = new Thickness(1),
                Padding = new Thickness(5), MinWidth = 172 };
            StackPanel sp = new StackPanel { Orientation = Orientation.Vertical };
            // One row per SupportedLangs entry, in array order.
            for (int i = 0; i < SupportedLangs.Length; i++)
            {
                // A new code variable is declared on each pass, so each row's click handler
                // captures its own language. Capturing the loop counter i instead would give every
                // handler the value left after the loop ends.
                string code = SupportedLangs[i];
                // Marks the row for the active language. That row gets the badge background, a
                // bold label and a check mark, and no hover effect.
                bool cur = code == CurrentLang;
                Border row = new Border { CornerRadius = new CornerRadius(9), Padding = new Thickness(10, 7, 10, 7),
                    Margin = new Thickness(0, 1, 0, 1), Cursor = System.Windows.Input.Cursors.Hand,
                    Background = cur ? new SolidColorBrush(p.BadgeActiveBg) : Brushes.Transparent };
                // A star column for the name and an auto column for the code, so the code sits at
                // the right edge however wide the menu grows.
                Grid rowG = new Grid();
                rowG.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                rowG.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                TextBlock lbl = new TextBlock { Text = GetLangName(code), FontFamily = new FontFamily("Segoe UI"),
                    FontSize = 12.2, FontWeight = cur ? FontWeights.SemiBold : FontWeights.Normal,
                    Foreground = new SolidColorBrush(cur ? p.TextPrimary : p.TextSecondary),
                    VerticalAlignment = VerticalAlignment.Center };
                Grid.SetColumn(lbl, 0); rowG.Children.Add(lbl);
                // Builds the right-hand tag from the uppercase code, with a check mark on the
                // active row. For example, the current Japanese row shows "✓ JA", and the Korean
                // row shows "KO".
                TextBlock codeLbl = new TextBlock { Text = (cur ? "✓ " : "") + code.ToUpperInvariant(),
                    FontFamily = new FontFamily("Segoe UI"), FontSize = 10.5, FontWeight = FontWeights.SemiBold,
                    Foreground = new SolidColorBrush(cur ? p.SparkMid : p.TextMuted),
                    Margin = new Thickness(12, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center };
                Grid.SetColumn(codeLbl, 1); rowG.Children.Add(codeLbl);
                row.Child = rowG;
                // Only inactive rows get hover handlers. The active row keeps its badge
                // background, because MouseLeave would otherwise reset it to transparent.
                if (!cur)
                {
                    row.MouseEnter += (s, e) => row.Background = new SolidColorBrush(p.SecondaryBtnHover);
                    row.MouseLeave += (s, e) => row.Background = Brushes.Transparent;
                }
                // Marking the event handled stops the click from bubbling to parent elements. The
                // steps then run in order: set the language, save it through SaveLangPreference,
                // close the popup, and finally call the optional callback.
                row.MouseLeftButtonUp += (s, e) => { e.Handled = true; CurrentLang = code; SaveLangPreference(); pop.IsOpen = false; if (onSelected != null) onSelected(); };
                sp.Children.Add(row);
            }
            menu.Child = sp;
            wrap.Children.Add(menu);
            pop.Child = wrap;
            // The popup is opened only after the whole element tree has been attached, so it
            // measures and places itself with its final content.
            pop.IsOpen = true;
        }
    }
}
