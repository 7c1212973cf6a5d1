namespace GeneralUI.Properties.strings {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ResourceCountry {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourceCountry() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GeneralUI.Properties.strings.ResourceCountry", typeof(ResourceCountry).Assembly);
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
        
        public static string country_name_00 {
            get {
                return ResourceManager.GetString("country_name_00", resourceCulture);
            }
        }
        
        public static string country_name_ac {
            get {
                return ResourceManager.GetString("country_name_ac", resourceCulture);
            }
        }
        
        public static string country_name_ad {
            get {
                return ResourceManager.GetString("country_name_ad", resourceCulture);
            }
        }
        
        public static string country_name_ae {
            get {
                return ResourceManager.GetString("country_name_ae", resourceCulture);
            }
        }
        
        public static string country_name_af {
            get {
                return ResourceManager.GetString("country_name_af", resourceCulture);
            }
        }
        
        public static string country_name_ag {
            get {
                return ResourceManager.GetString("country_name_ag", resourceCulture);
            }
        }
        
        public static string country_name_ai {
            get {
                return ResourceManager.GetString("country_name_ai", resourceCulture);
            }
        }
        
        public static string country_name_al {
            get {
                return ResourceManager.GetString("country_name_al", resourceCulture);
            }
        }
        
        public static string country_name_am {
            get {
                return ResourceManager.GetString("country_name_am", resourceCulture);
            }
        }
        
        public static string country_name_an {
            get {
                return ResourceManager.GetString("country_name_an", resourceCulture);
            }
        }
        
        public static string country_name_ao {
            get {
                return ResourceManager.GetString("country_name_ao", resourceCulture);
            }
        }
        
        public static string country_name_aq {
            get {
                return ResourceManager.GetString("country_name_aq", resourceCulture);
            }
        }
        
        public static string country_name_ar {
            get {
                return ResourceManager.GetString("country_name_ar", resourceCulture);
            }
        }
        
        public static string country_name_as {
            get {
                return ResourceManager.GetString("country_name_as", resourceCulture);
            }
        }
        
        public static string country_name_at {
            get {
                return ResourceManager.GetString("country_name_at", resourceCulture);
            }
        }
        
        public static string country_name_au {
            get {
                return ResourceManager.GetString("country_name_au", resourceCulture);
            }
        }
        
        public static string country_name_aw {
            get {
                return ResourceManager.GetString("country_name_aw", resourceCulture);
            }
        }
        
        public static string country_name_az {
            get {
                return ResourceManager.GetString("country_name_az", resourceCulture);
            }
        }
        
        public static string country_name_ba {
            get {
                return ResourceManager.GetString("country_name_ba", resourceCulture);
            }
        }
        
        public static string country_name_bb {
            get {
                return ResourceManager.GetString("country_name_bb", resourceCulture);
            }
        }
        
        public static string country_name_bd {
            get {
                return ResourceManager.GetString("country_name_bd", resourceCulture);
            }
        }
        
        public static string country_name_be {
            get {
                return ResourceManager.GetString("country_name_be", resourceCulture);
            }
        }
        
        public static string country_name_bf {
            get {
                return ResourceManager.GetString("country_name_bf", resourceCulture);
            }
        }
        
        public static string country_name_bg {
            get {
                return ResourceManager.GetString("country_name_bg", resourceCulture);
            }
        }
        
        public static string country_name_bh {
            get {
                return ResourceManager.GetString("country_name_bh", resourceCulture);
            }
        }
        
        public static string country_name_bi {
            get {
                return ResourceManager.GetString("country_name_bi", resourceCulture);
            }
        }
        
        public static string country_name_bj {
            get {
                return ResourceManager.GetString("country_name_bj", resourceCulture);
            }
        }
        
        public static string country_name_bm {
            get {
                return ResourceManager.GetString("country_name_bm", resourceCulture);
            }
        }
        
        public static string country_name_bn {
            get {
                return ResourceManager.GetString("country_name_bn", resourceCulture);
            }
        }
        
        public static string country_name_bo {
            get {
                return ResourceManager.GetString("country_name_bo", resourceCulture);
            }
        }
        
        public static string country_name_br {
            get {
                return ResourceManager.GetString("country_name_br", resourceCulture);
            }
        }
        
        public static string country_name_bs {
            get {
                return ResourceManager.GetString("country_name_bs", resourceCulture);
            }
        }
        
        public static string country_name_bt {
            get {
                return ResourceManager.GetString("country_name_bt", resourceCulture);
            }
        }
        
        public static string country_name_bw {
            get {
                return ResourceManager.GetString("country_name_bw", resourceCulture);
            }
        }
        
        public static string country_name_by {
            get {
                return ResourceManager.GetString("country_name_by", resourceCulture);
            }
        }
        
        public static string country_name_bz {
            get {
                return ResourceManager.GetString("country_name_bz", resourceCulture);
            }
        }
        
        public static string country_name_ca {
            get {
                return ResourceManager.GetString("country_name_ca", resourceCulture);
            }
        }
        
        public static string country_name_cd {
            get {
                return ResourceManager.GetString("country_name_cd", resourceCulture);
            }
        }
        
        public static string country_name_cf {
            get {
                return ResourceManager.GetString("country_name_cf", resourceCulture);
            }
        }
        
        public static string country_name_cg {
            get {
                return ResourceManager.GetString("country_name_cg", resourceCulture);
            }
        }
        
        public static string country_name_ch {
            get {
                return ResourceManager.GetString("country_name_ch", resourceCulture);
            }
        }
        
        public static string country_name_ci {
            get {
                return ResourceManager.GetString("country_name_ci", resourceCulture);
            }
        }
        
        public static string country_name_ck {
            get {
                return ResourceManager.GetString("country_name_ck", resourceCulture);
            }
        }
        
        public static string country_name_cl {
            get {
                return ResourceManager.GetString("country_name_cl", resourceCulture);
            }
        }
        
        public static string country_name_cm {
            get {
                return ResourceManager.GetString("country_name_cm", resourceCulture);
            }
        }
        
        public static string country_name_cn {
            get {
                return ResourceManager.GetString("country_name_cn", resourceCulture);
            }
        }
        
        public static string country_name_co {
            get {
                return ResourceManager.GetString("country_name_co", resourceCulture);
            }
        }
        
        public static string country_name_cr {
            get {
                return ResourceManager.GetString("country_name_cr", resourceCulture);
            }
        }
        
        public static string country_name_cu {
            get {
                return ResourceManager.GetString("country_name_cu", resourceCulture);
            }
        }
        
        public static string country_name_cv {
            get {
                return ResourceManager.GetString("country_name_cv", resourceCulture);
            }
        }
        
        public static string country_name_cy {
            get {
                return ResourceManager.GetString("country_name_cy", resourceCulture);
            }
        }
        
        public static string country_name_cz {
            get {
                return ResourceManager.GetString("country_name_cz", resourceCulture);
            }
        }
        
        public static string country_name_de {
            get {
                return ResourceManager.GetString("country_name_de", resourceCulture);
            }
        }
        
        public static string country_name_dg {
            get {
                return ResourceManager.GetString("country_name_dg", resourceCulture);
            }
        }
        
        public static string country_name_dj {
            get {
                return ResourceManager.GetString("country_name_dj", resourceCulture);
            }
        }
        
        public static string country_name_dk {
            get {
                return ResourceManager.GetString("country_name_dk", resourceCulture);
            }
        }
        
        public static string country_name_dm {
            get {
                return ResourceManager.GetString("country_name_dm", resourceCulture);
            }
        }
        
        public static string country_name_do {
            get {
                return ResourceManager.GetString("country_name_do", resourceCulture);
            }
        }
        
        public static string country_name_dz {
            get {
                return ResourceManager.GetString("country_name_dz", resourceCulture);
            }
        }
        
        public static string country_name_ec {
            get {
                return ResourceManager.GetString("country_name_ec", resourceCulture);
            }
        }
        
        public static string country_name_ee {
            get {
                return ResourceManager.GetString("country_name_ee", resourceCulture);
            }
        }
        
        public static string country_name_eg {
            get {
                return ResourceManager.GetString("country_name_eg", resourceCulture);
            }
        }
        
        public static string country_name_er {
            get {
                return ResourceManager.GetString("country_name_er", resourceCulture);
            }
        }
        
        public static string country_name_es {
            get {
                return ResourceManager.GetString("country_name_es", resourceCulture);
            }
        }
        
        public static string country_name_et {
            get {
                return ResourceManager.GetString("country_name_et", resourceCulture);
            }
        }
        
        public static string country_name_ex_in {
            get {
                return ResourceManager.GetString("country_name_ex_in", resourceCulture);
            }
        }
        
        public static string country_name_ex_sn {
            get {
                return ResourceManager.GetString("country_name_ex_sn", resourceCulture);
            }
        }
        
        public static string country_name_fi {
            get {
                return ResourceManager.GetString("country_name_fi", resourceCulture);
            }
        }
        
        public static string country_name_fj {
            get {
                return ResourceManager.GetString("country_name_fj", resourceCulture);
            }
        }
        
        public static string country_name_fk {
            get {
                return ResourceManager.GetString("country_name_fk", resourceCulture);
            }
        }
        
        public static string country_name_fm {
            get {
                return ResourceManager.GetString("country_name_fm", resourceCulture);
            }
        }
        
        public static string country_name_fo {
            get {
                return ResourceManager.GetString("country_name_fo", resourceCulture);
            }
        }
        
        public static string country_name_fr {
            get {
                return ResourceManager.GetString("country_name_fr", resourceCulture);
            }
        }
        
        public static string country_name_ga {
            get {
                return ResourceManager.GetString("country_name_ga", resourceCulture);
            }
        }
        
        public static string country_name_gb {
            get {
                return ResourceManager.GetString("country_name_gb", resourceCulture);
            }
        }
        
        public static string country_name_gd {
            get {
                return ResourceManager.GetString("country_name_gd", resourceCulture);
            }
        }
        
        public static string country_name_ge {
            get {
                return ResourceManager.GetString("country_name_ge", resourceCulture);
            }
        }
        
        public static string country_name_gf {
            get {
                return ResourceManager.GetString("country_name_gf", resourceCulture);
            }
        }
        
        public static string country_name_gh {
            get {
                return ResourceManager.GetString("country_name_gh", resourceCulture);
            }
        }
        
        public static string country_name_gi {
            get {
                return ResourceManager.GetString("country_name_gi", resourceCulture);
            }
        }
        
        public static string country_name_gl {
            get {
                return ResourceManager.GetString("country_name_gl", resourceCulture);
            }
        }
        
        public static string country_name_gm {
            get {
                return ResourceManager.GetString("country_name_gm", resourceCulture);
            }
        }
        
        public static string country_name_gn {
            get {
                return ResourceManager.GetString("country_name_gn", resourceCulture);
            }
        }
        
        public static string country_name_gp {
            get {
                return ResourceManager.GetString("country_name_gp", resourceCulture);
            }
        }
        
        public static string country_name_gq {
            get {
                return ResourceManager.GetString("country_name_gq", resourceCulture);
            }
        }
        
        public static string country_name_gr {
            get {
                return ResourceManager.GetString("country_name_gr", resourceCulture);
            }
        }
        
        public static string country_name_gt {
            get {
                return ResourceManager.GetString("country_name_gt", resourceCulture);
            }
        }
        
        public static string country_name_gu {
            get {
                return ResourceManager.GetString("country_name_gu", resourceCulture);
            }
        }
        
        public static string country_name_gw {
            get {
                return ResourceManager.GetString("country_name_gw", resourceCulture);
            }
        }
        
        public static string country_name_gy {
            get {
                return ResourceManager.GetString("country_name_gy", resourceCulture);
            }
        }
        
        public static string country_name_hk {
            get {
                return ResourceManager.GetString("country_name_hk", resourceCulture);
            }
        }
        
        public static string country_name_hn {
            get {
                return ResourceManager.GetString("country_name_hn", resourceCulture);
            }
        }
        
        public static string country_name_hr {
            get {
                return ResourceManager.GetString("country_name_hr", resourceCulture);
            }
        }
        
        public static string country_name_ht {
            get {
                return ResourceManager.GetString("country_name_ht", resourceCulture);
            }
        }
        
        public static string country_name_hu {
            get {
                return ResourceManager.GetString("country_name_hu", resourceCulture);
            }
        }
        
        public static string country_name_id {
            get {
                return ResourceManager.GetString("country_name_id", resourceCulture);
            }
        }
        
        public static string country_name_ie {
            get {
                return ResourceManager.GetString("country_name_ie", resourceCulture);
            }
        }
        
        public static string country_name_il {
            get {
                return ResourceManager.GetString("country_name_il", resourceCulture);
            }
        }
        
        public static string country_name_in {
            get {
                return ResourceManager.GetString("country_name_in", resourceCulture);
            }
        }
        
        public static string country_name_io {
            get {
                return ResourceManager.GetString("country_name_io", resourceCulture);
            }
        }
        
        public static string country_name_iq {
            get {
                return ResourceManager.GetString("country_name_iq", resourceCulture);
            }
        }
        
        public static string country_name_ir {
            get {
                return ResourceManager.GetString("country_name_ir", resourceCulture);
            }
        }
        
        public static string country_name_is {
            get {
                return ResourceManager.GetString("country_name_is", resourceCulture);
            }
        }
        
        public static string country_name_it {
            get {
                return ResourceManager.GetString("country_name_it", resourceCulture);
            }
        }
        
        public static string country_name_jm {
            get {
                return ResourceManager.GetString("country_name_jm", resourceCulture);
            }
        }
        
        public static string country_name_jo {
            get {
                return ResourceManager.GetString("country_name_jo", resourceCulture);
            }
        }
        
        public static string country_name_jp {
            get {
                return ResourceManager.GetString("country_name_jp", resourceCulture);
            }
        }
        
        public static string country_name_ke {
            get {
                return ResourceManager.GetString("country_name_ke", resourceCulture);
            }
        }
        
        public static string country_name_kg {
            get {
                return ResourceManager.GetString("country_name_kg", resourceCulture);
            }
        }
        
        public static string country_name_kh {
            get {
                return ResourceManager.GetString("country_name_kh", resourceCulture);
            }
        }
        
        public static string country_name_ki {
            get {
                return ResourceManager.GetString("country_name_ki", resourceCulture);
            }
        }
        
        public static string country_name_km {
            get {
                return ResourceManager.GetString("country_name_km", resourceCulture);
            }
        }
        
        public static string country_name_kn {
            get {
                return ResourceManager.GetString("country_name_kn", resourceCulture);
            }
        }
        
        public static string country_name_kp {
            get {
                return ResourceManager.GetString("country_name_kp", resourceCulture);
            }
        }
        
        public static string country_name_kr {
            get {
                return ResourceManager.GetString("country_name_kr", resourceCulture);
            }
        }
        
        public static string country_name_kw {
            get {
                return ResourceManager.GetString("country_name_kw", resourceCulture);
            }
        }
        
        public static string country_name_ky {
            get {
                return ResourceManager.GetString("country_name_ky", resourceCulture);
            }
        }
        
        public static string country_name_kz {
            get {
                return ResourceManager.GetString("country_name_kz", resourceCulture);
            }
        }
        
        public static string country_name_la {
            get {
                return ResourceManager.GetString("country_name_la", resourceCulture);
            }
        }
        
        public static string country_name_lb {
            get {
                return ResourceManager.GetString("country_name_lb", resourceCulture);
            }
        }
        
        public static string country_name_lc {
            get {
                return ResourceManager.GetString("country_name_lc", resourceCulture);
            }
        }
        
        public static string country_name_li {
            get {
                return ResourceManager.GetString("country_name_li", resourceCulture);
            }
        }
        
        public static string country_name_lk {
            get {
                return ResourceManager.GetString("country_name_lk", resourceCulture);
            }
        }
        
        public static string country_name_lr {
            get {
                return ResourceManager.GetString("country_name_lr", resourceCulture);
            }
        }
        
        public static string country_name_ls {
            get {
                return ResourceManager.GetString("country_name_ls", resourceCulture);
            }
        }
        
        public static string country_name_lt {
            get {
                return ResourceManager.GetString("country_name_lt", resourceCulture);
            }
        }
        
        public static string country_name_lu {
            get {
                return ResourceManager.GetString("country_name_lu", resourceCulture);
            }
        }
        
        public static string country_name_lv {
            get {
                return ResourceManager.GetString("country_name_lv", resourceCulture);
            }
        }
        
        public static string country_name_ly {
            get {
                return ResourceManager.GetString("country_name_ly", resourceCulture);
            }
        }
        
        public static string country_name_ma {
            get {
                return ResourceManager.GetString("country_name_ma", resourceCulture);
            }
        }
        
        public static string country_name_mc {
            get {
                return ResourceManager.GetString("country_name_mc", resourceCulture);
            }
        }
        
        public static string country_name_md {
            get {
                return ResourceManager.GetString("country_name_md", resourceCulture);
            }
        }
        
        public static string country_name_me {
            get {
                return ResourceManager.GetString("country_name_me", resourceCulture);
            }
        }
        
        public static string country_name_mf {
            get {
                return ResourceManager.GetString("country_name_mf", resourceCulture);
            }
        }
        
        public static string country_name_mg {
            get {
                return ResourceManager.GetString("country_name_mg", resourceCulture);
            }
        }
        
        public static string country_name_mh {
            get {
                return ResourceManager.GetString("country_name_mh", resourceCulture);
            }
        }
        
        public static string country_name_mk {
            get {
                return ResourceManager.GetString("country_name_mk", resourceCulture);
            }
        }
        
        public static string country_name_ml {
            get {
                return ResourceManager.GetString("country_name_ml", resourceCulture);
            }
        }
        
        public static string country_name_mm {
            get {
                return ResourceManager.GetString("country_name_mm", resourceCulture);
            }
        }
        
        public static string country_name_mn {
            get {
                return ResourceManager.GetString("country_name_mn", resourceCulture);
            }
        }
        
        public static string country_name_mo {
            get {
                return ResourceManager.GetString("country_name_mo", resourceCulture);
            }
        }
        
        public static string country_name_mp {
            get {
                return ResourceManager.GetString("country_name_mp", resourceCulture);
            }
        }
        
        public static string country_name_mq {
            get {
                return ResourceManager.GetString("country_name_mq", resourceCulture);
            }
        }
        
        public static string country_name_mr {
            get {
                return ResourceManager.GetString("country_name_mr", resourceCulture);
            }
        }
        
        public static string country_name_ms {
            get {
                return ResourceManager.GetString("country_name_ms", resourceCulture);
            }
        }
        
        public static string country_name_mt {
            get {
                return ResourceManager.GetString("country_name_mt", resourceCulture);
            }
        }
        
        public static string country_name_mu {
            get {
                return ResourceManager.GetString("country_name_mu", resourceCulture);
            }
        }
        
        public static string country_name_mv {
            get {
                return ResourceManager.GetString("country_name_mv", resourceCulture);
            }
        }
        
        public static string country_name_mw {
            get {
                return ResourceManager.GetString("country_name_mw", resourceCulture);
            }
        }
        
        public static string country_name_mx {
            get {
                return ResourceManager.GetString("country_name_mx", resourceCulture);
            }
        }
        
        public static string country_name_my {
            get {
                return ResourceManager.GetString("country_name_my", resourceCulture);
            }
        }
        
        public static string country_name_mz {
            get {
                return ResourceManager.GetString("country_name_mz", resourceCulture);
            }
        }
        
        public static string country_name_na {
            get {
                return ResourceManager.GetString("country_name_na", resourceCulture);
            }
        }
        
        public static string country_name_nc {
            get {
                return ResourceManager.GetString("country_name_nc", resourceCulture);
            }
        }
        
        public static string country_name_ne {
            get {
                return ResourceManager.GetString("country_name_ne", resourceCulture);
            }
        }
        
        public static string country_name_nf {
            get {
                return ResourceManager.GetString("country_name_nf", resourceCulture);
            }
        }
        
        public static string country_name_ng {
            get {
                return ResourceManager.GetString("country_name_ng", resourceCulture);
            }
        }
        
        public static string country_name_ni {
            get {
                return ResourceManager.GetString("country_name_ni", resourceCulture);
            }
        }
        
        public static string country_name_nl {
            get {
                return ResourceManager.GetString("country_name_nl", resourceCulture);
            }
        }
        
        public static string country_name_no {
            get {
                return ResourceManager.GetString("country_name_no", resourceCulture);
            }
        }
        
        public static string country_name_np {
            get {
                return ResourceManager.GetString("country_name_np", resourceCulture);
            }
        }
        
        public static string country_name_nr {
            get {
                return ResourceManager.GetString("country_name_nr", resourceCulture);
            }
        }
        
        public static string country_name_nu {
            get {
                return ResourceManager.GetString("country_name_nu", resourceCulture);
            }
        }
        
        public static string country_name_nz {
            get {
                return ResourceManager.GetString("country_name_nz", resourceCulture);
            }
        }
        
        public static string country_name_om {
            get {
                return ResourceManager.GetString("country_name_om", resourceCulture);
            }
        }
        
        public static string country_name_pa {
            get {
                return ResourceManager.GetString("country_name_pa", resourceCulture);
            }
        }
        
        public static string country_name_pe {
            get {
                return ResourceManager.GetString("country_name_pe", resourceCulture);
            }
        }
        
        public static string country_name_pf {
            get {
                return ResourceManager.GetString("country_name_pf", resourceCulture);
            }
        }
        
        public static string country_name_pg {
            get {
                return ResourceManager.GetString("country_name_pg", resourceCulture);
            }
        }
        
        public static string country_name_ph {
            get {
                return ResourceManager.GetString("country_name_ph", resourceCulture);
            }
        }
        
        public static string country_name_pk {
            get {
                return ResourceManager.GetString("country_name_pk", resourceCulture);
            }
        }
        
        public static string country_name_pl {
            get {
                return ResourceManager.GetString("country_name_pl", resourceCulture);
            }
        }
        
        public static string country_name_pm {
            get {
                return ResourceManager.GetString("country_name_pm", resourceCulture);
            }
        }
        
        public static string country_name_pn {
            get {
                return ResourceManager.GetString("country_name_pn", resourceCulture);
            }
        }
        
        public static string country_name_pr {
            get {
                return ResourceManager.GetString("country_name_pr", resourceCulture);
            }
        }
        
        public static string country_name_ps {
            get {
                return ResourceManager.GetString("country_name_ps", resourceCulture);
            }
        }
        
        public static string country_name_pt {
            get {
                return ResourceManager.GetString("country_name_pt", resourceCulture);
            }
        }
        
        public static string country_name_pw {
            get {
                return ResourceManager.GetString("country_name_pw", resourceCulture);
            }
        }
        
        public static string country_name_py {
            get {
                return ResourceManager.GetString("country_name_py", resourceCulture);
            }
        }
        
        public static string country_name_qa {
            get {
                return ResourceManager.GetString("country_name_qa", resourceCulture);
            }
        }
        
        public static string country_name_re {
            get {
                return ResourceManager.GetString("country_name_re", resourceCulture);
            }
        }
        
        public static string country_name_ro {
            get {
                return ResourceManager.GetString("country_name_ro", resourceCulture);
            }
        }
        
        public static string country_name_rs {
            get {
                return ResourceManager.GetString("country_name_rs", resourceCulture);
            }
        }
        
        public static string country_name_ru {
            get {
                return ResourceManager.GetString("country_name_ru", resourceCulture);
            }
        }
        
        public static string country_name_rw {
            get {
                return ResourceManager.GetString("country_name_rw", resourceCulture);
            }
        }
        
        public static string country_name_sa {
            get {
                return ResourceManager.GetString("country_name_sa", resourceCulture);
            }
        }
        
        public static string country_name_sb {
            get {
                return ResourceManager.GetString("country_name_sb", resourceCulture);
            }
        }
        
        public static string country_name_sc {
            get {
                return ResourceManager.GetString("country_name_sc", resourceCulture);
            }
        }
        
        public static string country_name_sd {
            get {
                return ResourceManager.GetString("country_name_sd", resourceCulture);
            }
        }
        
        public static string country_name_se {
            get {
                return ResourceManager.GetString("country_name_se", resourceCulture);
            }
        }
        
        public static string country_name_sg {
            get {
                return ResourceManager.GetString("country_name_sg", resourceCulture);
            }
        }
        
        public static string country_name_sh {
            get {
                return ResourceManager.GetString("country_name_sh", resourceCulture);
            }
        }
        
        public static string country_name_si {
            get {
                return ResourceManager.GetString("country_name_si", resourceCulture);
            }
        }
        
        public static string country_name_sk {
            get {
                return ResourceManager.GetString("country_name_sk", resourceCulture);
            }
        }
        
        public static string country_name_sl {
            get {
                return ResourceManager.GetString("country_name_sl", resourceCulture);
            }
        }
        
        public static string country_name_sm {
            get {
                return ResourceManager.GetString("country_name_sm", resourceCulture);
            }
        }
        
        public static string country_name_sn {
            get {
                return ResourceManager.GetString("country_name_sn", resourceCulture);
            }
        }
        
        public static string country_name_so {
            get {
                return ResourceManager.GetString("country_name_so", resourceCulture);
            }
        }
        
        public static string country_name_sr {
            get {
                return ResourceManager.GetString("country_name_sr", resourceCulture);
            }
        }
        
        public static string country_name_ss {
            get {
                return ResourceManager.GetString("country_name_ss", resourceCulture);
            }
        }
        
        public static string country_name_st {
            get {
                return ResourceManager.GetString("country_name_st", resourceCulture);
            }
        }
        
        public static string country_name_sv {
            get {
                return ResourceManager.GetString("country_name_sv", resourceCulture);
            }
        }
        
        public static string country_name_sx {
            get {
                return ResourceManager.GetString("country_name_sx", resourceCulture);
            }
        }
        
        public static string country_name_sy {
            get {
                return ResourceManager.GetString("country_name_sy", resourceCulture);
            }
        }
        
        public static string country_name_sz {
            get {
                return ResourceManager.GetString("country_name_sz", resourceCulture);
            }
        }
        
        public static string country_name_tc {
            get {
                return ResourceManager.GetString("country_name_tc", resourceCulture);
            }
        }
        
        public static string country_name_td {
            get {
                return ResourceManager.GetString("country_name_td", resourceCulture);
            }
        }
        
        public static string country_name_tg {
            get {
                return ResourceManager.GetString("country_name_tg", resourceCulture);
            }
        }
        
        public static string country_name_th {
            get {
                return ResourceManager.GetString("country_name_th", resourceCulture);
            }
        }
        
        public static string country_name_tj {
            get {
                return ResourceManager.GetString("country_name_tj", resourceCulture);
            }
        }
        
        public static string country_name_tk {
            get {
                return ResourceManager.GetString("country_name_tk", resourceCulture);
            }
        }
        
        public static string country_name_tl {
            get {
                return ResourceManager.GetString("country_name_tl", resourceCulture);
            }
        }
        
        public static string country_name_tm {
            get {
                return ResourceManager.GetString("country_name_tm", resourceCulture);
            }
        }
        
        public static string country_name_tn {
            get {
                return ResourceManager.GetString("country_name_tn", resourceCulture);
            }
        }
        
        public static string country_name_to {
            get {
                return ResourceManager.GetString("country_name_to", resourceCulture);
            }
        }
        
        public static string country_name_tr {
            get {
                return ResourceManager.GetString("country_name_tr", resourceCulture);
            }
        }
        
        public static string country_name_tt {
            get {
                return ResourceManager.GetString("country_name_tt", resourceCulture);
            }
        }
        
        public static string country_name_tv {
            get {
                return ResourceManager.GetString("country_name_tv", resourceCulture);
            }
        }
        
        public static string country_name_tw {
            get {
                return ResourceManager.GetString("country_name_tw", resourceCulture);
            }
        }
        
        public static string country_name_tz {
            get {
                return ResourceManager.GetString("country_name_tz", resourceCulture);
            }
        }
        
        public static string country_name_ua {
            get {
                return ResourceManager.GetString("country_name_ua", resourceCulture);
            }
        }
        
        public static string country_name_ug {
            get {
                return ResourceManager.GetString("country_name_ug", resourceCulture);
            }
        }
        
        public static string country_name_us {
            get {
                return ResourceManager.GetString("country_name_us", resourceCulture);
            }
        }
        
        public static string country_name_uy {
            get {
                return ResourceManager.GetString("country_name_uy", resourceCulture);
            }
        }
        
        public static string country_name_uz {
            get {
                return ResourceManager.GetString("country_name_uz", resourceCulture);
            }
        }
        
        public static string country_name_va {
            get {
                return ResourceManager.GetString("country_name_va", resourceCulture);
            }
        }
        
        public static string country_name_vc {
            get {
                return ResourceManager.GetString("country_name_vc", resourceCulture);
            }
        }
        
        public static string country_name_ve {
            get {
                return ResourceManager.GetString("country_name_ve", resourceCulture);
            }
        }
        
        public static string country_name_vg {
            get {
                return ResourceManager.GetString("country_name_vg", resourceCulture);
            }
        }
        
        public static string country_name_vi {
            get {
                return ResourceManager.GetString("country_name_vi", resourceCulture);
            }
        }
        
        public static string country_name_vn {
            get {
                return ResourceManager.GetString("country_name_vn", resourceCulture);
            }
        }
        
        public static string country_name_vu {
            get {
                return ResourceManager.GetString("country_name_vu", resourceCulture);
            }
        }
        
        public static string country_name_wf {
            get {
                return ResourceManager.GetString("country_name_wf", resourceCulture);
            }
        }
        
        public static string country_name_ws {
            get {
                return ResourceManager.GetString("country_name_ws", resourceCulture);
            }
        }
        
        public static string country_name_ye {
            get {
                return ResourceManager.GetString("country_name_ye", resourceCulture);
            }
        }
        
        public static string country_name_yt {
            get {
                return ResourceManager.GetString("country_name_yt", resourceCulture);
            }
        }
        
        public static string country_name_za {
            get {
                return ResourceManager.GetString("country_name_za", resourceCulture);
            }
        }
        
        public static string country_name_zm {
            get {
                return ResourceManager.GetString("country_name_zm", resourceCulture);
            }
        }
        
        public static string country_name_zw {
            get {
                return ResourceManager.GetString("country_name_zw", resourceCulture);
            }
        }
    }
}
