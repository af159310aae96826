/* 投标工具页面公用脚本：与程序交换数据(ACAD_Btn/ACAD_Cmd/ACAD_Txt)、填写与检查字段、表格 */
var V = {}, G = null;
function $(id) { return document.getElementById(id); }
/* 向程序发送命令 */
function send(cmd, txt) {
    $('ACAD_Cmd').value = cmd;
    $('ACAD_Txt').value = txt == null ? '' : txt;
    $('ACAD_Btn').click();
}
function esc(s) {
    if (s == null || typeof s == 'object') return '';
    return String(s).replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;').replace(/"/g, '&quot;');
}
function arr(x) { return x == null || x === '' ? [] : (x instanceof Array ? x : [x]); }
function parse(s) { try { return s ? JSON.parse(s) : []; } catch (e) { return []; } }
function q(k) {
    var m = new RegExp('[?&]' + k + '=([^&]*)').exec(location.search);
    return m ? decodeURIComponent(m[1]) : '';
}
/* 页面中除ACAD_*外的命名字段 */
function fields() {
    var r = [], tags = ['input', 'select', 'textarea'];
    for (var t = 0; t < tags.length; t++) {
        var l = document.getElementsByTagName(tags[t]);
        for (var i = 0; i < l.length; i++)
            if (l[i].name && l[i].name.indexOf('ACAD_') != 0) r.push(l[i]);
    }
    return r;
}
/* 程序调用：ACAD_Txt为 名称\f值 以\v连接的显示值，填入同名字段 */
function OnNetDialog() {
    V = {};
    var s = $('ACAD_Txt').value, p = s ? s.split('\x0B') : [];
    for (var i = 0; i < p.length; i++) {
        var k = p[i].indexOf('\x0C');
        if (k > 0) V[p[i].substring(0, k)] = p[i].substring(k + 1);
    }
    var f = fields();
    for (var j = 0; j < f.length; j++) {
        if (V.hasOwnProperty(f[j].name)) f[j].value = V[f[j].name];
        var d = f[j].getAttribute('data-default');
        if (d && !f[j].value && V[d]) f[j].value = V[d];
    }
    var c = document.getElementsByTagName('*');
    for (var n = 0; n < c.length; n++) {
        var w = c[n].getAttribute('data-if');
        if (w) c[n].style.display = V[w.split('=')[0]] == w.split('=')[1] ? '' : 'none';
    }
    if (window.onData) onData();
}
/* 程序调用：ACAD_Txt为本页的JSON数据 */
function initdata() {
    if (window.show) show(arr(parse($('ACAD_Txt').value)));
}
function hidden(e) {
    for (; e && e.style; e = e.parentNode) if (e.style.display == 'none') return true;
    return false;
}
/* 程序调用：标出未填写的必填项(红)和非必填项(黄) */
function CheckData() {
    var f = fields(), n = 0;
    for (var i = 0; i < f.length; i++) {
        var c = f[i].getAttribute('data-check');
        if (!c) continue;
        var bad = !hidden(f[i]) && !f[i].value.replace(/\s/g, '');
        f[i].className = bad ? (c == 'required' ? 'err' : 'warn') : '';
        if (bad && c == 'required') n++;
    }
    if ($('msg')) $('msg').innerHTML = n ? '有' + n + '个必填项未填写。' : '';
}
/* 诚信库表格：name为保存JSON的隐藏字段，cols为[字段,标题,可编辑('e')|证书列表('c')]，keep筛选行，nosel不显示选择列 */
function grid(name, cols, keep, nosel) {
    var h = document.getElementsByName(name)[0], rows = arr(parse(h.value));
    G = { h: h, rows: rows };
    var s = '<table><tr>' + (nosel ? '' : '<th>选择</th>');
    for (var j = 0; j < cols.length; j++) s += '<th>' + cols[j][1] + '</th>';
    s += '</tr>';
    for (var i = 0; i < rows.length; i++) {
        var r = rows[i];
        if (keep && !keep(r)) continue;
        s += '<tr>' + (nosel ? '' : '<td><input type="checkbox" onclick="G.rows[' + i + '].isSelect=this.checked?\'true\':\'\';save()"' + (r.isSelect == 'true' ? ' checked' : '') + '></td>');
        for (j = 0; j < cols.length; j++) {
            var k = cols[j][0], v = r[k];
            if (cols[j][2] == 'c') {
                var z = arr(v), t = '';
                r[k] = z.length ? z : v;
                for (var m = 0; m < z.length; m++)
                    t += '<div><input type="checkbox" onclick="G.rows[' + i + '][\'' + k + '\'][' + m + '].isSelect=this.checked?\'true\':\'\';save()"' + (z[m].isSelect == 'true' ? ' checked' : '') + '>' + esc(z[m].ZhengName) + ' ' + esc(z[m].ZhengNO) + '</div>';
                s += '<td>' + t + '</td>';
            } else if (cols[j][2] == 'e')
                s += '<td><input value="' + esc(v) + '" onchange="G.rows[' + i + '][\'' + k + '\']=this.value;save()"></td>';
            else s += '<td>' + esc(v) + '</td>';
        }
        s += '</tr>';
    }
    $('grid').innerHTML = s + '</table>';
}
/* 监理人员表：项目总监页取type为ZJListInfo的行，项目监理页取JLListInfo的行 */
function staff(type) {
    grid('监理人员表', [['PeopleName','姓名'],['ZJSex','性别'],['Age','年龄'],['ZhiCheng','职称'],['ZJGangwei','岗位','e'],['Xueli','学历','e'],['ZhuceZhuanye','注册专业','e'],['ZyZsNameAndNO','注册证书','e'],['JlServiceStep','服务阶段','e'],['JLZigeZS','监理资格证书','c'],['QTZhiYeInFo','其他执业资格','c'],['GangweiZS','岗位证书','c']], function (r) { return r.type == type; });
}
/* 已选人员按勾选顺序编号(selIndex)，并存入已选中监理人员表，重新获取数据时保留选择 */
function picked(rows) {
    var n = 0;
    for (var i = 0; i < rows.length; i++) rows[i].selIndex = rows[i].isSelect == 'true' ? String(n++) : '0';
    document.getElementsByName('已选中监理人员表')[0].value = JSON.stringify(rows);
}
function save() {
    if (window.onGrid) onGrid(G.rows);
    G.h.value = JSON.stringify(G.rows);
}
/* 条款表(投标函附录表、合同保留意见表)：行为{TKName,TKContents}，可增删 */
function tk(name) {
    var h = document.getElementsByName(name)[0];
    G = { h: h, rows: arr(parse(h.value)) };
    var s = '<table><tr><th>条款名称</th><th>内容</th><th></th></tr>';
    for (var i = 0; i < G.rows.length; i++)
        s += '<tr><td><input value="' + esc(G.rows[i].TKName) + '" onchange="G.rows[' + i + '].TKName=this.value;save()"></td>'
            + '<td><input value="' + esc(G.rows[i].TKContents) + '" onchange="G.rows[' + i + '].TKContents=this.value;save()"></td>'
            + '<td><button type="button" onclick="G.rows.splice(' + i + ',1);save();tk(\'' + name + '\')">删除</button></td></tr>';
    $('grid').innerHTML = s + '</table><button type="button" onclick="G.rows.push({TKName:\'\',TKContents:\'\'});save();tk(\'' + name + '\')">增加条款</button>';
}
/* pdf.html、up.html：对第i个文档(D[i]为程序传入的文档状态)发送命令的按钮，ask为先确认的提示 */
function act(i, cmd, text, ask) {
    return '<button type="button" onclick="' + (ask ? 'if(confirm(\'' + ask + '\'))' : '') + 'send(\'' + cmd + '\',D[' + i + '].file)">' + text + '</button>';
}
